using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using System.IO;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// 资源加载器
    /// </summary>
    public sealed class BackgroundContentManager : GameComponent
    {
        /// <summary>
        /// 当前实例
        /// </summary>
        public static BackgroundContentManager Current
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 加载进度 [0-1]
        /// </summary>
        public float Progress
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否加载完成
        /// </summary>
        public bool IsLoaded
        {
            get;
            private set;
        }

        private static BackgroundContentManager instance;

        private Dictionary<string, AssetGroup> cache = new Dictionary<string, AssetGroup>();

        private int counter;

        private int groupCounter;

        private int loadedCounter;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="context"></param>
        public BackgroundContentManager(AEGame context)
            : base(context)
        {
            // The most recently constructed instance becomes Current, replacing any earlier one.
            instance = this;
        }

        public override void Update(GameTime gameTime)
        {
            // At most one asset loads per Update call, spreading the work over frames. The
            // unloaded group with the lowest Order goes first, then its lowest-Order asset. Both
            // orders follow registration sequence. A group left with nothing to load (its pending
            // assets were unloaded) is marked loaded.
            if (!IsLoaded)
            {
                AssetGroup ag = cache.Values.Where(i => !i.IsLoaded).OrderBy(i => i.Order).FirstOrDefault();
                if (ag == null)
                {
                    IsLoaded = true;
                    // When the queue drains, loadedCounter is recounted from the actual total.
                    // This corrects any drift left by unloads and re-registrations.
                    loadedCounter = cache.Sum(i => i.Value.Assets.Count);
                    return;
                }
                Asset a = ag.Assets.Values.Where(i => !i.IsLoaded).OrderBy(i => i.Order).FirstOrDefault();
                if (a != null)
                {
                    LoadAsset(a);
                }
                else
                {
                    ag.IsLoaded = true;
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="asset"></param>
        private void LoadAsset(Asset asset)
        {
            // Textures are read as raw files under the content root, bypassing the pipeline. Other
            // types go through Game.Content. An unsupported type throws before IsLoaded is set, so
            // the asset stays queued.
            if (asset.Type == typeof(Texture2D))
            {
                string path = Path.Combine(Game.Content.RootDirectory, asset.Path);
                asset.data = Helper.LoadTextureStream(Game.GraphicsDevice, path);
            }
            else if (asset.Type == typeof(Model))
            {
                asset.data = Game.Content.Load<Model>(asset.Path);
            }
            else if (asset.Type == typeof(SpriteFont))
            {
                asset.data = Game.Content.Load<SpriteFont>(asset.Path);
            }
            else if (asset.Type == typeof(SoundEffect))
            {
                asset.data = Game.Content.Load<SoundEffect>(asset.Path);
            }
            else
            {
                throw new NotSupportedException();
            }
            asset.IsLoaded = true;

            //赋值
            if (cache[asset.Group].Assets.Values.Count(i => !i.IsLoaded) == 0)
            {
                cache[asset.Group].IsLoaded = true;
            }

            loadedCounter++;
            // Progress is loaded over total across all groups; for example, 3 of 12 assets gives
            // 0.25. The clamp keeps it within 0 to 1 when loadedCounter outruns the total after
            // unloads.
            Progress = MathHelper.Clamp((float)loadedCounter / (float)cache.Sum(ag => ag.Value.Assets.Count), 0f, 1f);
        }
        /// <summary>
        /// 加载资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="group"></param>
        /// <param name="key"></param>
        /// <param name="path"></param>
        public void Load<T>(string group, string key, string path)
        {
            // A new group takes the next groupCounter value, so it loads after every
            // earlier-registered group. Re-registering an existing group reopens it.
            if (!cache.ContainsKey(group))
            {
                groupCounter++;
                cache[group] = new AssetGroup(group, groupCounter);
            }
            else
            {
                cache[group].IsLoaded = false;
            }
            // Any registration restarts background loading on the next Update.
            IsLoaded = false;

            if (!cache[group].Assets.ContainsKey(key))
            {
                counter++;
                // counter is shared across all groups, so Order reflects global registration
                // sequence.
                cache[group].Assets[key] = new Asset(group, key, path, typeof(T), counter);
            }
            else
            {
                // A re-registered key keeps its original Order but takes the new path and type.
                // If it was loaded, loadedCounter drops by one because reloading it will count it
                // again.
                if (cache[group].Assets[key].IsLoaded)
                {
                    loadedCounter--;
                }
                cache[group].IsLoaded = false;
                cache[group].Assets[key].IsLoaded = false;
                cache[group].Assets[key].Path = path;
                cache[group].Assets[key].Type = typeof(T);
            }
        }
        /// <summary>
        /// 加载资源（同步）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="group"></param>
        /// <param name="key"></param>
        /// <param name="path"></param>
        public T LoadSync<T>(string group, string key, string path)
        {
            // This registers the asset and loads it at once on the calling thread, ahead of the
            // queue.
            Load<T>(group, key, path);
            LoadAsset(cache[group].Assets[key]);

            return Get<T>(group, key);
        }
        /// <summary>
        /// 卸载资源
        /// </summary>
        /// <param name="key"></param>
        public void UnLoad(string group, string key)
        {
            // The group must exist, or the dictionary indexer throws KeyNotFoundException.
            // Progress is not recalculated here.
            if (cache[group].Assets.ContainsKey(key))
            {
                DisposeTexture(cache[group].Assets[key]);
            }
            cache[group].Assets.Remove(key);
        }
        public void UnLoad(string group)
        {
            foreach (Asset asset in cache[group].Assets.Values)
            {
                DisposeTexture(asset);
            }
            cache[group].Assets.Clear();
            cache.Remove(group);
        }
        /// <summary>
        /// 卸载整个content
        /// </summary>
        public void UnLoad()
        {
            foreach (string group in cache.Keys.ToList())
            {
                UnLoad(group);
            }
            loadedCounter = 0;
        }
        /// <summary>
        /// Textures are made here from raw files, not by a content manager, so they are released
        /// here when unloaded.
        /// </summary>
        private void DisposeTexture(Asset asset)
        {
            if (asset.data is Texture2D)
            {
                ((Texture2D)asset.data).Dispose();
            }
        }
        /// <summary>
        /// 返回资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get<T>(string group, string key)
        {
            // A missing or not-yet-loaded asset yields default(T), which is null for textures and
            // other reference types. A T that differs from the loaded object's type makes the cast
            // throw.
            if (!cache.ContainsKey(group) || !cache[group].Assets.ContainsKey(key)
                || !cache[group].Assets[key].IsLoaded)
            {
                return default(T);
            }
            else
            {
                return (T)cache[group].Assets[key].data;
            }
        }
        /// <summary>
        /// 返回资源: the group and the key, in that order.
        /// </summary>
        public T Get<T>(string[] groupAndKey)
        {
            return Get<T>(groupAndKey[0], groupAndKey[1]);
        }
        /// <summary>
        /// 检查资源是否已经加载
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool CheckLoaded(string group, string key)
        {
            // An unknown group or key reports true, so a loop waiting on it ends at once.
            if (!cache.ContainsKey(group) || !cache[group].Assets.ContainsKey(key))
            {
                return true;
            }
            else
            {
                return cache[group].Assets[key].IsLoaded;
            }
        }

        /// <summary>
        /// As with the keyed overload, an unregistered group counts as loaded.
        /// </summary>
        public bool CheckLoaded(string group)
        {
            if (!cache.ContainsKey(group))
            {
                return true;
            }
            else
            {
                return cache[group].IsLoaded;
            }
        }
    }

    /// <summary>
    /// 资源
    /// </summary>
    class Asset
    {
        /// <summary>
        /// 组名
        /// </summary>
        internal string Group { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        internal string Key { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        internal string Path { get; set; }

        /// <summary>
        /// 资源类型
        /// </summary>
        internal Type Type { get; set; }

        /// <summary>
        /// 缓存
        /// </summary>
        internal object data { get; set; }

        /// <summary>
        /// 是否已经加载
        /// </summary>
        internal bool IsLoaded { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        internal int Order { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        /// <param name="type"></param>
        internal Asset(string group, string key, string path, Type type, int order)
        {
            Group = group;
            Key = key;
            Path = path;
            Type = type;
            Order = order;
        }
    }
    /// <summary>
    /// 资源分组
    /// </summary>
    class AssetGroup
    {
        /// <summary>
        /// Key matches the dictionary key under which the group is stored in the cache.
        /// </summary>
        internal string Key { get; set; }

        internal Dictionary<string, Asset> Assets { get; set; }

        /// <summary>
        /// 是否已经加载完
        /// </summary>
        internal bool IsLoaded { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        internal int Order { get; set; }

        internal AssetGroup(string key, int order)
        {
            Key = key;
            Assets = new Dictionary<string, Asset>();
            Order = order;
        }
    }
}
