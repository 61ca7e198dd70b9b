using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace MelraRel.WP7.GameFramework.XNA
{
    /// <summary>
    /// 内嵌资源管理器
    /// </summary>
    class EmbeddedContentManager
    {
        private ResourceContentManager content;
        private Game context;
        private Dictionary<string, Texture2D> cache;

        /// <summary>
        /// Assets come from the assembly's Resource.ResourceManager, not from the content folder.
        /// </summary>
        public EmbeddedContentManager(Game context)
        {
            this.context = context;
            content = new ResourceContentManager(context.Services, Resource.ResourceManager);
            cache = new Dictionary<string, Texture2D>();
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public T Load<T>(string assetName)
        {
            return content.Load<T>(assetName);
        }

        /// <summary>
        /// 加载贴图
        /// </summary>
        public Texture2D LoadTexture2D(string assetName, bool notCompiled)
        {
            // With notCompiled, the resource holds raw image bytes. They are decoded once per name
            // and cached, so repeated calls return the same Texture2D. Otherwise the compiled
            // pipeline asset is loaded.
            if (notCompiled)
            {
                if (!cache.ContainsKey(assetName))
                {
                    cache[assetName] = Helper.LoadTextureStream(context.GraphicsDevice,
                        new MemoryStream((byte[])Resource.ResourceManager.GetObject(assetName)));

                }
                return cache[assetName];

            }
            else
            {
                return Load<Texture2D>(assetName);
            }
        }

        /// <summary>
        /// 卸载
        /// </summary>
        public void UnLoad()
        {
            content.Unload();
            // The cached textures were made here, not by the content manager, so they are
            // released here. The next LoadTexture2D decodes the bytes again.
            foreach (Texture2D texture in cache.Values)
                texture.Dispose();
            cache.Clear();
        }
    }
}
