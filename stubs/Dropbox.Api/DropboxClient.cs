// Stand-in for Dropbox.Api's client: the calls the Dropbox destination makes, done on the
// stand-in's folder (see DropboxService).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dropbox.Api.Files;
using Dropbox.Api.Users;

namespace Dropbox.Api
{
    public class DropboxClientConfig
    {
        public HttpClient HttpClient { get; set; }
    }

    public class DropboxClient : IDisposable
    {
        public DropboxClient(string oauth2AccessToken)
            : this(oauth2AccessToken, new DropboxClientConfig())
        {
        }

        /// <summary>
        /// The config, and with it any HttpClient, is ignored here; the SDK sends its requests
        /// through that HttpClient when one is given.
        /// </summary>
        public DropboxClient(string oauth2AccessToken, DropboxClientConfig config)
        {
            Users = new UsersUserRoutes(oauth2AccessToken);
            Files = new FilesUserRoutes(oauth2AccessToken);
        }

        public UsersUserRoutes Users { get; private set; }

        public FilesUserRoutes Files { get; private set; }

        /// <summary>
        /// The stand-in keeps no connection of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public enum OAuthResponseType
    {
        Code,
        Token
    }

    public class OAuth2Response
    {
        public OAuth2Response(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }
    }

    public static class DropboxOAuth2Helper
    {
        public static Uri GetAuthorizeUri(OAuthResponseType oauthResponseType, string clientId, string redirectUri)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException("clientId");
            }
            var query = "response_type=" + (oauthResponseType == OAuthResponseType.Code ? "code" : "token") + "&client_id=" + Uri.EscapeDataString(clientId);
            if (!string.IsNullOrEmpty(redirectUri))
            {
                query += "&redirect_uri=" + Uri.EscapeDataString(redirectUri);
            }
            return new Uri("https://www.dropbox.com/oauth2/authorize?" + query);
        }

        public static Task<OAuth2Response> ProcessCodeFlowAsync(string code, string appKey, string appSecret, string redirectUri, HttpClient client)
        {
            return Task.Run(() => new OAuth2Response(DropboxService.IssueToken(code)));
        }
    }

    public class DropboxException : Exception
    {
        public DropboxException(string message)
            : base(message)
        {
        }
    }

    public class AuthException : DropboxException
    {
        public AuthException(string message)
            : base(message)
        {
        }
    }

    public class OAuth2Exception : DropboxException
    {
        public OAuth2Exception(string message)
            : base(message)
        {
        }
    }

    public class ApiException<TError> : DropboxException
    {
        public ApiException(string message)
            : base(message)
        {
        }
    }
}

namespace Dropbox.Api.Users
{
    public class Name
    {
        public string DisplayName { get; internal set; }
    }

    public class FullAccount
    {
        public Name Name { get; internal set; }
    }

    public class UsersUserRoutes
    {
        private readonly string _token;

        internal UsersUserRoutes(string token)
        {
            _token = token;
        }

        public Task<FullAccount> GetCurrentAccountAsync()
        {
            return Task.Run(() => new FullAccount { Name = new Name { DisplayName = DropboxService.GetAccount(_token) } });
        }
    }
}

namespace Dropbox.Api.Files
{
    public class Metadata
    {
        public string Name { get; internal set; }

        public string PathDisplay { get; internal set; }

        public bool IsFile { get { return this is FileMetadata; } }

        public bool IsFolder { get { return this is FolderMetadata; } }

        public FileMetadata AsFile { get { return this as FileMetadata; } }
    }

    public class FileMetadata : Metadata
    {
        public ulong Size { get; internal set; }

        public DateTime ClientModified { get; internal set; }

        public DateTime ServerModified { get; internal set; }
    }

    public class FolderMetadata : Metadata
    {
    }

    public class ListFolderResult
    {
        public IList<Metadata> Entries { get; internal set; }
    }

    public class GetMetadataError
    {
    }

    public class WriteMode
    {
        public sealed class Overwrite : WriteMode
        {
            public static readonly Overwrite Instance = new Overwrite();
        }
    }

    public class FilesUserRoutes
    {
        private readonly string _token;

        internal FilesUserRoutes(string token)
        {
            _token = token;
        }

        public Task<FileMetadata> UploadAsync(string path, WriteMode mode = null, Stream body = null)
        {
            return Task.Run(() =>
            {
                var local = DropboxService.LocalPath(_token, path);
                if (mode == null && File.Exists(local))
                {
                    throw new ApiException<WriteMode>("path/conflict/file");
                }
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                using (var file = File.Create(local))
                {
                    body.CopyTo(file);
                }
                return (FileMetadata)ToMetadata(path, local);
            });
        }

        public Task DeleteV2Async(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxService.LocalPath(_token, path);
                if (File.Exists(local))
                {
                    File.Delete(local);
                }
                else if (Directory.Exists(local))
                {
                    Directory.Delete(local, true);
                }
                else
                {
                    // Failures here and in ListFolderAsync and CreateFolderV2Async throw the plain
                    // DropboxException, whereas the SDK throws ApiException with the route's error
                    // type, so a catch for ApiException does not see them.
                    throw new DropboxException("path_lookup/not_found/");
                }
            });
        }

        public Task<ListFolderResult> ListFolderAsync(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxService.LocalPath(_token, path);
                if (!Directory.Exists(local))
                {
                    throw new DropboxException("path/not_found/");
                }
                // Every entry comes back in one result, sorted ordinally, with no HasMore or
                // cursor; the SDK may split a listing into pages that are read with
                // ListFolderContinueAsync.
                var entries = Directory.GetFileSystemEntries(local).OrderBy(x => x, StringComparer.Ordinal)
                    .Select(x => ToMetadata(path.TrimEnd('/') + "/" + Path.GetFileName(x), x)).ToList();
                return new ListFolderResult { Entries = entries };
            });
        }

        public Task<Metadata> GetMetadataAsync(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxService.LocalPath(_token, path);
                if (!File.Exists(local) && !Directory.Exists(local))
                {
                    throw new ApiException<GetMetadataError>("path/not_found/");
                }
                return ToMetadata(path, local);
            });
        }

        public Task CreateFolderV2Async(string path)
        {
            return Task.Run(() =>
            {
                var local = DropboxService.LocalPath(_token, path);
                if (File.Exists(local) || Directory.Exists(local))
                {
                    throw new DropboxException("path/conflict/folder/");
                }
                Directory.CreateDirectory(local);
            });
        }

        private static Metadata ToMetadata(string path, string local)
        {
            if (Directory.Exists(local))
            {
                return new FolderMetadata { Name = Path.GetFileName(local), PathDisplay = path };
            }
            var info = new FileInfo(local);
            return new FileMetadata
            {
                Name = info.Name,
                PathDisplay = path,
                Size = (ulong)info.Length,
                ClientModified = info.LastWriteTimeUtc,
                ServerModified = info.LastWriteTimeUtc
            };
        }
    }
}
