// Stand-in for the Dropbox service: a local folder named by DROPBOX_STANDIN_ROOT (by default
// dropbox-standin in the temp folder). accounts/<name>/ holds each account's files, codes/<code>
// the authorization codes given out for an account, tokens/<token> the account a token signs in.
using System;
using System.IO;
using System.Linq;

namespace Dropbox.Api
{
    internal static class DropboxService
    {
        internal static string Root
        {
            get
            {
                return Environment.GetEnvironmentVariable("DROPBOX_STANDIN_ROOT")
                    ?? Path.Combine(Path.GetTempPath(), "dropbox-standin");
            }
        }

        /// <summary>
        /// Exchanges a code, once, for a new token of the code's account.
        /// </summary>
        internal static string IssueToken(string code)
        {
            var codeFile = Path.Combine(Root, "codes", code ?? string.Empty);
            if (string.IsNullOrEmpty(code) || !File.Exists(codeFile))
            {
                throw new OAuth2Exception("invalid_grant");
            }
            var account = File.ReadAllText(codeFile).Trim();
            File.Delete(codeFile);
            var token = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Path.Combine(Root, "tokens"));
            File.WriteAllText(Path.Combine(Root, "tokens", token), account);
            Directory.CreateDirectory(Path.Combine(Root, "accounts", account));
            return token;
        }

        /// <summary>
        /// The account a token signs in; an unknown token is refused as the service refuses it.
        /// </summary>
        internal static string GetAccount(string token)
        {
            var tokenFile = Path.Combine(Root, "tokens", token ?? string.Empty);
            if (string.IsNullOrEmpty(token) || token.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(tokenFile))
            {
                throw new AuthException("invalid_access_token");
            }
            return File.ReadAllText(tokenFile).Trim();
        }

        internal static string LocalPath(string token, string path)
        {
            var parts = (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(x => x == ".." || x == "."))
            {
                throw new DropboxException("path/malformed_path");
            }
            return Path.Combine(new[] { Root, "accounts", GetAccount(token) }.Concat(parts).ToArray());
        }
    }
}
