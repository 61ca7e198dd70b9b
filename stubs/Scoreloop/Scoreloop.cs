// Stand-in for the Scoreloop online leaderboard and sign-in service (Scoreloop.CoreSocial.*).
// The service can't be had here: every client of the process shares one in-memory store of
// users and scores, and requests answer asynchronously, as the service did.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Graphics;
using Scoreloop.CoreSocial.API.Model;

namespace Scoreloop.CoreSocial { internal static class Placeholder { } }
namespace Scoreloop.CoreSocial.SCFramework { internal static class Placeholder { } }
namespace Scoreloop.CoreSocial.UI { internal static class Placeholder { } }

namespace Scoreloop.CoreSocial.API.Model
{
    public class SessionEventArgs : EventArgs { }

    public class User
    {
        public string Login { get; internal set; } = string.Empty;
        public string ImageURL { get; internal set; }
        public bool HasValidImage { get { return !string.IsNullOrEmpty(ImageURL); } }
        public bool OwnsCurrentSession { get { return this == Session.Current.User; } }
    }

    public class Score
    {
        public double Result { get; internal set; }
        internal int Mode { get; set; }
        public int Rank { get; internal set; }
        public User User { get; internal set; }
        internal DateTime CreatedAt { get; set; }
    }

    public class SearchList
    {
        internal TimeSpan? Within { get; }
        internal SearchList(TimeSpan? within) { Within = within; }
        internal static readonly SearchList Last24h = new SearchList(TimeSpan.FromHours(24));
        internal static readonly SearchList Global = new SearchList(null);
    }

    public class Session
    {
        internal static readonly Session Current = new Session();
        public User User { get; } = new User();

        /// <summary>The first request signs the session in with a login made from the machine's user name.</summary>
        internal void SignIn()
        {
            lock (Store.Lock)
            {
                if (User.Login.Length > 0) return;
                // Unlike the online service, this stub makes the login from the machine's user
                // name with every letter outside A-Z, a-z, 0-9 and _ removed, falling back to
                // "player", and adds 2, 3 and so on after it while another user holds it in any
                // letter case: "ann" taken gives "ann2".
                string login = Regex.Replace(Environment.UserName, "[^A-Za-z0-9_]", string.Empty);
                if (login.Length == 0) login = "player";
                string candidate = login;
                for (int i = 2; Store.Users.Any(u => u != User && string.Equals(u.Login, candidate, StringComparison.OrdinalIgnoreCase)); i++)
                {
                    candidate = login + i;
                }
                User.Login = candidate;
                if (!Store.Users.Contains(User)) Store.Users.Add(User);
            }
        }
    }

    /// <summary>The users and scores every client of this process sees.</summary>
    internal static class Store
    {
        internal static readonly object Lock = new object();
        internal static readonly List<User> Users = new List<User>();
        internal static readonly List<Score> Scores = new List<Score>();

        /// <summary>That mode's scores of the list, best first, each answered with its rank from 1.</summary>
        internal static List<Score> Ranked(SearchList list, int mode)
        {
            DateTime now = DateTime.UtcNow;
            return Scores.Where(s => s.Mode == mode && (list.Within == null || now - s.CreatedAt <= list.Within))
                .OrderByDescending(s => s.Result).ThenBy(s => s.CreatedAt)
                .Select((s, i) => new Score { Result = s.Result, Mode = s.Mode, User = s.User, CreatedAt = s.CreatedAt, Rank = i + 1 })
                .ToList();
        }
    }
}

namespace Scoreloop.CoreSocial.API
{
    public enum ErrorDetail { None, RequestFailedConnection, UserLoginDuplicate, UserLoginInvalidLetters }

    public class RequestError
    {
        public ErrorDetail ErrorDetail { get; internal set; }
    }

    public class RequestControllerEventArgs<T> : EventArgs
    {
        public RequestError Error { get; internal set; }
    }

    public interface IRequestController
    {
        bool IsProcessing { get; }
        event EventHandler<RequestControllerEventArgs<IRequestController>> RequestFailed;
    }

    public interface IScoresController : IRequestController
    {
        SearchList Last24hTimeSearchList { get; }
        SearchList GlobalSearchList { get; }
        SearchList SearchList { get; }
        int Mode { get; }
        Score[] Scores { get; }
        bool HasNextRange { get; }
        bool HasPreviousRange { get; }
        event EventHandler<RequestControllerEventArgs<IScoresController>> ScoresLoaded;
        void LoadScores(SearchList list, Range range, int mode);
        void LoadScores(SearchList list, User user, int count, int mode);
        void LoadNextRange();
        void LoadPreviousRange();
    }

    public interface IScoreController : IRequestController
    {
        event EventHandler<RequestControllerEventArgs<IScoreController>> ScoreSubmitted;
        Score CreateScore(double result, int mode);
        void Submit(Score score);
    }

    public interface IUserController : IRequestController
    {
        event EventHandler<RequestControllerEventArgs<IUserController>> UserUpdated;
        void Update(string login, string email);
        void UpdateProfileImage(Texture2D image);
    }

    public struct Range
    {
        public int Offset { get; }
        public int Length { get; }
        public Range(int offset, int length) { Offset = offset; Length = length; }
    }

    public class ConfigurationBuilder
    {
        /// <summary>
        /// Empty in this stub: the game's name, version, id, secret and currency are dropped, while
        /// the real builder keeps them for the client it configures.
        /// </summary>
        public void SetGame(string name, int major, int minor, string gameId, string secret, string currency) { }

        public void SetPublisher(string name, string email, string url) { }

        public void SetDescription(string description) { }
    }

    public class ScoreloopClient
    {
        /// <summary>
        /// The configuration is ignored here: every client of the process shares Session.Current
        /// and the one in-memory Store.
        /// </summary>
        public ScoreloopClient(ConfigurationBuilder configuration) { }

        public Session Session { get { return Session.Current; } }

        public IScoresController CreateScoresController() { return new ScoresController(); }
        public IScoreController CreateScoreController() { return new ScoreController(); }
        public IUserController CreateUserController() { return new UserController(); }
    }

    /// <summary>Signs the session in, does the request's work, then answers after the call has returned.</summary>
    internal abstract class RequestController<T> : IRequestController
    {
        public bool IsProcessing { get; private set; }
        public event EventHandler<RequestControllerEventArgs<IRequestController>> RequestFailed;

        protected void Request(Func<ErrorDetail> work, Action<RequestControllerEventArgs<T>> succeeded)
        {
            IsProcessing = true;
            Session.Current.SignIn();
            ErrorDetail error;
            lock (Store.Lock) { error = work(); }
            // Here every request is done in memory before the call returns, and it answers after a
            // fixed 50 ms on a thread-pool task. RequestFailedConnection, which the real service
            // can report, is never produced.
            Task.Delay(50).ContinueWith(_ =>
            {
                IsProcessing = false;
                if (error == ErrorDetail.None)
                    succeeded(new RequestControllerEventArgs<T>());
                else
                    RequestFailed?.Invoke(this, new RequestControllerEventArgs<IRequestController> { Error = new RequestError { ErrorDetail = error } });
            });
        }
    }

    internal class ScoresController : RequestController<IScoresController>, IScoresController
    {
        private Range range;
        public SearchList Last24hTimeSearchList { get { return SearchList.Last24h; } }
        public SearchList GlobalSearchList { get { return SearchList.Global; } }
        public SearchList SearchList { get; private set; } = SearchList.Global;
        public int Mode { get; private set; }
        public Score[] Scores { get; private set; } = new Score[0];
        public bool HasNextRange { get; private set; }
        public bool HasPreviousRange { get { return range.Offset > 0; } }
        public event EventHandler<RequestControllerEventArgs<IScoresController>> ScoresLoaded;

        public void LoadScores(SearchList list, Range range, int mode)
        {
            SearchList = list;
            Mode = mode;
            Load(() => range);
        }

        /// <summary>The page of count scores that holds the user's best; empty when the user has none.</summary>
        public void LoadScores(SearchList list, User user, int count, int mode)
        {
            SearchList = list;
            Mode = mode;
            Load(() =>
            {
                int best = Store.Ranked(list, mode).FindIndex(s => s.User == user);
                return best < 0 ? new Range(0, 0) : new Range(best / count * count, count);
            });
        }

        public void LoadNextRange() { Load(() => new Range(range.Offset + range.Length, range.Length)); }

        public void LoadPreviousRange() { Load(() => new Range(Math.Max(0, range.Offset - range.Length), range.Length)); }

        private void Load(Func<Range> page)
        {
            Request(() =>
            {
                range = page();
                List<Score> ranked = Store.Ranked(SearchList, Mode);
                Scores = ranked.Skip(range.Offset).Take(range.Length).ToArray();
                HasNextRange = range.Length > 0 && range.Offset + range.Length < ranked.Count;
                return ErrorDetail.None;
            }, e => ScoresLoaded?.Invoke(this, e));
        }
    }

    internal class ScoreController : RequestController<IScoreController>, IScoreController
    {
        public event EventHandler<RequestControllerEventArgs<IScoreController>> ScoreSubmitted;

        public Score CreateScore(double result, int mode)
        {
            return new Score { Result = result, Mode = mode, User = Session.Current.User };
        }

        public void Submit(Score score)
        {
            Request(() =>
            {
                score.CreatedAt = DateTime.UtcNow;
                Store.Scores.Add(score);
                return ErrorDetail.None;
            }, e => ScoreSubmitted?.Invoke(this, e));
        }
    }

    internal class UserController : RequestController<IUserController>, IUserController
    {
        private static readonly Regex LoginLetters = new Regex("^[A-Za-z0-9_.-]+$");
        public event EventHandler<RequestControllerEventArgs<IUserController>> UserUpdated;

        public void Update(string login, string email)
        {
            Request(() =>
            {
                User user = Session.Current.User;
                if (string.IsNullOrEmpty(login) || !LoginLetters.IsMatch(login))
                    return ErrorDetail.UserLoginInvalidLetters;
                if (Store.Users.Any(u => u != user && string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase)))
                    return ErrorDetail.UserLoginDuplicate;
                user.Login = login;
                return ErrorDetail.None;
            }, e => UserUpdated?.Invoke(this, e));
        }

        /// <summary>Keeps the picture as a PNG file; the user's ImageURL is that file's URI.</summary>
        public void UpdateProfileImage(Texture2D image)
        {
            string folder = Path.Combine(Path.GetTempPath(), "doodledash-avatars");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".png");
            using (FileStream stream = File.Create(file))
            {
                image.SaveAsPng(stream, image.Width, image.Height);
            }
            Request(() =>
            {
                // Unlike the service, which hosts the picture itself, this stub sets the URL to
                // the local PNG file's URI.
                Session.Current.User.ImageURL = new Uri(file).AbsoluteUri;
                return ErrorDetail.None;
            }, e => UserUpdated?.Invoke(this, e));
        }
    }
}
