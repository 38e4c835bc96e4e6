/*
 * String extensions that turn local-style paths into Dropbox remote paths. ToDropBoxPath rewrites
 * backslashes to forward slashes and adds a leading slash. Combine splits both paths on either
 * separator, drops empty segments and rejoins them with forward slashes. Both write debug logs of
 * their input.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using NLog;

namespace Net.Tortevik.Destination.Dropbox.Ext {
  public static class DropBoxExtension {
    internal const char RemotePathDelimiter = '/';

    public static string ToDropBoxPath(this string path) {
      bool toLog;
      if (toLog = Log.IsDebugEnabled) {
        Log.Debug("{0}. Path: \"{1}\"", "ToDropBoxPath", path);
      }

      string returns;
      if (string.IsNullOrEmpty(path)) {
        returns = path;
      } else {
        // With two separators, the delegate runs and replaces each backslash with '/'; for
        // example, "a\b/c" becomes "a/b/c".
        returns = (PathSeparators.Length > 1) ?
          ((Func<string>)delegate {
            var resultPath = new StringBuilder(path);
            var replaceTo = PathSeparators[0];
            foreach (var sep in PathSeparators) {
              if (sep == replaceTo) continue;
              resultPath = resultPath.Replace(sep, replaceTo);
            }
            return resultPath.ToString();
          })() : path;
      }

      // Null passes through; anything else, even an empty string, gets a leading slash, so ""
      // becomes "/" and "docs" becomes "/docs".
      if (returns != null && !returns.StartsWith("/")) {
        returns = "/" + returns;
      }

      if (toLog) {
        Log.Debug("{0}. Return: \"{1}\"", "ToDropBoxPath", returns);
      }

      return returns;
    }

    public static string Combine(this string path1, string path2) {
      return DoCombine(path1, path2);
    }

    private static string DoCombine(string path1, string path2) {
      bool toLog;
      if (toLog = Log.IsDebugEnabled) {
        Log.Debug("{0}. Path1: \"{1}\"; Path2: \"{2}\"", "DoCombine", path1, path2);
      }

      string returns;

      // If either side is null or empty, the other is returned as is, with no separator
      // normalising.
      if (string.IsNullOrEmpty(path1)) {
        return path2;
      } else {
        if (string.IsNullOrEmpty(path2)) {
          return path1;
        } else {
          // Only a leading separator on path1 survives; for example, "\a\" with "/b/c" gives
          // "/a/b/c".
          var isFromPathSeparator = PathSeparators.Contains(path1.FirstOrDefault());
          var first = path1.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
          var second = path2.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries);
          var united = first.Concat(second);
          var result = string.Join(PathSeparators[0].ToString(CultureInfo.InvariantCulture), united);
          if (isFromPathSeparator) {
            result = PathSeparators[0] + result;
          }
          returns = result;
        }
      }

      Log.Trace("{0}. Returns: \"{1}\"", "DoCombine", returns);

      return returns;
    }

    private static Logger Log { get { return LogManager.GetCurrentClassLogger(); } }
    internal static readonly char[] PathSeparators = {'/', '\\'};
  }
}
