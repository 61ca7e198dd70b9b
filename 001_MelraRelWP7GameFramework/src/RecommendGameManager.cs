/*
 * Fetches a JSON list of recommended apps, picks one at random, downloads its two icon images and
 * turns them into textures for display. Initialize creates the shared Current instance, whose
 * constructor starts the list download at once. The completion handler reads the ExceptIds and
 * RecommendTypes values that Initialize assigns after construction. The handler then filters the
 * list and starts two image downloads, each tagged with a string that its callback uses to pick
 * the texture property to fill. Any exception in either callback is reported through Failed.
 * RecommendApp maps one JSON entry and opens that app's store page when its button is pressed.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace MelraRel.WP7.GameFramework
{
    /// <summary>
    /// おすすめアプリのマスター・スレーブ管理を行うクラスです。
    /// </summary>
    public sealed class RecommendGameManager
    {
        /// <summary>
        /// 処理対象となるオブジェクトを取得します。
        /// </summary>
        public static RecommendGameManager Current { get; internal set; }
        /// <summary>
        /// Set by AppDownload before the store page is shown and reset there only when Show throws;
        /// while it is true, further presses are ignored.
        /// </summary>
        internal static bool navigating = false;

        /// <summary>
        /// リクエストが終了したかどうか。
        /// </summary>
        public bool IsCompleted { get { return Recommend != null && Recommend.IconTexture != null && Recommend.Icon346x200Texture != null; } }
        /// <summary>
        /// 除外するアプリのID
        /// </summary>
        public string[] ExceptIds { get; set; }
        /// <summary>
        /// 推奨するアプリのタイプ
        /// </summary>
        public string[] RecommendTypes { get; set; }
        /// <summary>
        /// おすすめアプリ
        /// </summary>
        public RecommendApp Recommend { get; set; }

        /// <summary>
        /// おすすめアプリ一覧の取得を開始します
        /// </summary>
        private RecommendGameManager(GraphicsDevice device)
        {
            graphicsDevice = device;

            // The current tick count in the query makes each request URI different.
            var uri = new Uri(string.Format(@"http://www.gamestudio.example/recommend/more.json?time={0}", DateTime.Now.Ticks));
            var client = new System.Net.WebClient();
            client.DownloadStringAsync(uri);
            client.DownloadStringCompleted += new System.Net.DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        /// <summary>
        /// おすすめアプリ管理を初期化します
        /// </summary>
        public static void Initialize(GraphicsDevice device, string[] exceptIds, string[] recommendTypes)
        {
            // Each call replaces Current and starts a new download.
            Current = new RecommendGameManager(device);

            Current.ExceptIds = exceptIds;
            Current.RecommendTypes = recommendTypes;
        }

        /// <summary>
        /// おすすめアプリ管理を初期化します
        /// （除外：指定なし、タイプ：指定なし）
        /// </summary>
        public static void Initialize(GraphicsDevice device)
        {
            // Empty arrays mean every type is accepted and no app is excluded.
            Initialize(device, new string[] { }, new string[] { });
        }

        void webClient_DownloadStringCompleted(object sender, System.Net.DownloadStringCompletedEventArgs e)
        {
            try
            {
                // Reading e.Result throws when the download failed, and the catch below turns that
                // into a Failed event.
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(e.Result)))
                {
                    var serializer = new DataContractJsonSerializer(typeof(RecommendAppCollection));
                    var rnd = new Random();
                    var obj = serializer.ReadObject(stream) as RecommendAppCollection;
                    // Example: with RecommendTypes {"puzzle"} and ExceptIds {"a1"}, a puzzle app
                    // "a1" is excluded, a puzzle app "b2" is kept and an action app "c3" is
                    // dropped.
                    var apps = obj.RecommendApps.Where(p => (RecommendTypes.Length == 0 || RecommendTypes.Contains(p.Type)) && !ExceptIds.Contains(p.Id)).ToArray();

                    // When nothing matches, Recommend is left unchanged and no images are
                    // requested.
                    if (apps.Length > 0)
                    {
                        // Next(n) returns 0 to n-1, so any matching app can be chosen.
                        int no = rnd.Next(apps.Length);
                        Recommend = apps[no];

                        // The second argument travels as UserState and tells
                        // client_OpenReadCompleted which texture to set.
                        DownloadImage(apps[no].IconUrl, "icon");
                        DownloadImage(apps[no].Icon346x200Url, "icon346x200");
                    }
                }
            }
            catch (Exception ex)
            {
                if (Failed != null) Failed(this, new DownloadExceptionEventArgs(ex));
            }
        }

        public event EventHandler<DownloadExceptionEventArgs> Failed;

        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// A URL that is not absolute makes the Uri constructor throw inside the caller's try, so
        /// it also ends up as a Failed event.
        /// </summary>
        private void DownloadImage(string url, string type)
        {
            var src = new Uri(url, UriKind.Absolute);

            var client = new System.Net.WebClient();
            client.OpenReadAsync(src, type);
            client.OpenReadCompleted += new System.Net.OpenReadCompletedEventHandler(client_OpenReadCompleted);
        }

        void client_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            try
            {
                Texture2D texture;
                using (var stream = e.Result)
                {
                    texture = Texture2D.FromStream(graphicsDevice, stream);
                }

                // A tag that matches neither case is ignored, and the decoded texture is not
                // stored.
                switch (e.UserState.ToString())
                {
                    case "icon":
                        Recommend.IconTexture = texture.ConvertToPremultipliedAlpha();
                        break;
                    case "icon346x200":
                        Recommend.Icon346x200Texture = texture.ConvertToPremultipliedAlpha();
                        break;
                }
            }
            catch (Exception ex)
            {
                if (Failed != null) Failed(this, new DownloadExceptionEventArgs(ex));
            }
        }
    }

    /// <summary>
    /// DataMember names match the JSON keys; the two Texture2D properties have no DataMember, so
    /// they are not read from JSON and are filled in later by the manager.
    /// </summary>
    [DataContract(Namespace = "http://www.gamestudio.example")]
    public class RecommendApp
    {
        [DataMember(Name = "id", Order = 0)]
        public String Id { get; set; }
        [DataMember(Name = "name", Order = 1)]
        public String Name { get; set; }
        [DataMember(Name = "icon", Order = 2)]
        public String IconUrl { get; set; }
        public Texture2D IconTexture { get; set; }
        [DataMember(Name = "icon346x200", Order = 3)]
        public String Icon346x200Url { get; set; }
        public Texture2D Icon346x200Texture { get; set; }
        [DataMember(Name = "description", Order = 4)]
        public String Description { get; set; }
        [DataMember(Name = "type", Order = 5)]
        public String Type { get; set; }
        [DataMember(Name = "App_id", Order = 6)]
        public String AppId { get; set; }

        /// <summary>
        /// おすすめボタンを押した時の処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AppDownload(object sender, EventArgs e)
        {
            // Guards against opening the store page more than once from repeated presses.
            if (RecommendGameManager.navigating) return;

            RecommendGameManager.navigating = true;

            var task = new MarketplaceDetailTask();
            // AppId comes from the "App_id" key and identifies the app on the store page.
            task.ContentIdentifier = AppId;
            task.ContentType = MarketplaceContentType.Applications;

            try
            {
                task.Show();
                // Returning here leaves navigating set to true after a successful Show.
                return;
            }
            catch
            {
                // The store page did not open, so a later tap may try again.
                RecommendGameManager.navigating = false;
            }
        }
    }
}
