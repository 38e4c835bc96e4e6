/*
 * Defines integer codes for the S3 destination's error kinds, 4001 to 4007, one per operation such
 * as upload, deletion, search or verification.
 */
namespace Net.Tortevik.Destination.S3
{
    static class MessageCodes
    {
        internal const int AS3InitializationError = 4001;
        internal const int AS3FinalizationError = 4002;
        internal const int FileExistsError = 4003;
        internal const int UploadFileError = 4004;
        internal const int DeleteFileError = 4005;
        internal const int SearchFilesError = 4006;
        internal const int VerifyFilesError = 4007;
        /// <summary>
        /// TestError sits at 4000, below the operation codes.
        /// </summary>
        internal const int TestError = 4000;
    }
}
