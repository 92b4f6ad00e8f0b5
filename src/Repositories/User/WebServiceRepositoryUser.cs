/*
 * Keeps the signed-in user for the whole app and persists it between launches. The session lives
 * in one process-wide User object shared by every repository instance, while a single StoredUser
 * row in local SQLite holds it across restarts. LoginAsync with credentials fills the shared
 * object, and Store must then be called to save it. The parameterless LoginAsync later restores
 * that row and re-authenticates, and Logout clears both.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using EvnoTor.Routes.Mobile.DependencyServices;
using EvnoTor.Routes.Mobile.WebServiceClient;
using EvnoTor.Routes.Mobile.WebServiceClient.Models;
using Xamarin.Forms;

namespace EvnoTor.Routes.Mobile.Repositories.User
{
    public class WebServiceRepositoryUser : IRepositoryUser
    {
        private readonly IWebServiceClient _client = WebServiceClientFactory.GetWebServiceClient();
        private readonly SQLiteConnection _connection;
        private readonly User _user;

        private class User
        {
            /// <summary>
            /// Created lazily on the first GetInstance call and kept for the life of the process.
            /// </summary>
            private static User _instance;

            public static User GetInstance() => _instance ?? (_instance = new User());

            private User() { }

            public string Id { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string Token { get; set; }

            /// <summary>
            /// Copies the stored row field by field, token included; the caller then blanks the
            /// token.
            /// </summary>
            public void Copy(StoredUser storedUser)
            {
                Id = storedUser.Id;
                Name = storedUser.Name;
                Username = storedUser.Username;
                Password = storedUser.Password;
                Token = storedUser.Token;
            }

            /// <summary>
            /// Snapshots the current values into a separate row object for insertion.
            /// </summary>
            public static explicit operator StoredUser(User user)
            {
                return new StoredUser
                {
                    Id = user.Id,
                    Name = user.Name,
                    Username = user.Username,
                    Password = user.Password,
                    Token = user.Token
                };
            }
        }

        /// <summary>
        /// Row shape for the local table; it carries the same five fields as User.
        /// </summary>
        private class StoredUser
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string Token { get; set; }
        }

        public WebServiceRepositoryUser()
        {
            _connection = DependencyService.Get<ISQLiteService>().GetConnection();
            // Every repository instance gets the same shared user, never a copy.
            _user = User.GetInstance();
        }

        public string GetId() => _user.Id;

        public string GetName() => _user.Name;

        /// <summary>
        /// Null until first set; Logout leaves an empty string.
        /// </summary>
        public string GetToken() => _user.Token;

        public async Task<bool> LoginAsync()
        {
            // A token already held means this process is signed in, so no storage read or server
            // call happens.
            if (!string.IsNullOrEmpty(_user.Token))
            {
                return true;
            }

            try
            {
                // First throws on an empty table, e.g. after Logout, and the catch returns false.
                var storedUser = _connection.Table<StoredUser>().First();
                _user.Copy(storedUser);
                _user.Token = "";

                // Re-authenticates with the saved username and password rather than reusing the
                // stored token, which is dropped above so a failed attempt leaves no session.
                return (!string.IsNullOrWhiteSpace(_user.Username) &&
                    !string.IsNullOrWhiteSpace(_user.Password) &&
                    await LoginAsync(_user.Username, _user.Password));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> LoginAsync(string username, string password)
        {
            try
            {
                LoginUser res = await _client.LoginAsync(new LoginUser() { Username = username, Password = password });

                // A response without a token counts as refused and leaves the shared user
                // unchanged.
                if (string.IsNullOrWhiteSpace(res.Token))
                {
                    return false;
                }

                // Only memory is updated here; nothing is written to storage until Store runs.
                _user.Id = res.Id;
                _user.Name = res.Name;
                _user.Password = password;
                _user.Username = username;
                _user.Token = res.Token;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task Logout()
        {
            try
            {
                string uri = "Account/Logout";
                // A failed server call (offline) does not keep the user signed in on the device.
                await _client.PostAsync(uri, new object(), _user.Token);
            }
            catch (Exception)
            {
            }

            try
            {
                // Set to empty strings, not null, so LoginAsync sees no token and tries a restore,
                // which finds no row after the delete below.
                _user.Id = "";
                _user.Name = "";
                _user.Password = "";
                _user.Token = "";
                _user.Username = "";

                _connection.DeleteAll<StoredUser>();
            }
            catch (Exception)
            {
            }
        }

        public void Store()
        {
            try
            {
                // Creating the table first lets the first save succeed; errors are swallowed, so
                // the caller is not told of a failed save.
                _connection.CreateTable<StoredUser>();
                // The table keeps one row: the user stored last is the one signed in next time.
                _connection.DeleteAll<StoredUser>();
                _connection.InsertOrReplace((StoredUser)_user);
            }
            catch (Exception)
            {
            }
        }
    }
}
