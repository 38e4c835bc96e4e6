namespace Net.Tortevik.Destination.S3
{
    using System;
    using System.Globalization;
    using System.IO;

    using global::Net.Tortevik.Destination.S3.Resources;

    using Core;

    /// <summary>
    ///     Класс предоставляет действия по  направлению тестирования для Amazon Simple Storage Service
    /// </summary>
    public sealed class S3DestinationTest : DestinationTestBase
    {
        /// <summary>
        /// Connection test for S3: uploads a small temporary file, then deletes it.
        /// </summary>
        public S3DestinationTest(IBackupDestination destination)
            : base(destination)
        {
        }

        public override string TestSuccessfullyText
        {
            get
            {
                return LocalStrings.S3DestinationTestSuccess;
            }
        }

        public override string TestTitle
        {
            get
            {
                return LocalStrings.S3DestinationTestTitle;
            }
        }

        protected override void DoTest()
        {
            // подготовка
            IDestinationConnection conn = this.Destination.Connection;
            // The original active state is saved so the finally block can restore an inactive
            // connection.
            bool oldActiveState = conn.IsActive;
            IDestinationFiles files = this.Destination.Files;

            try
            {
                if (!oldActiveState)
                {
                    // устанавливаем активное состояние чтобы задать параметрам тестирования достоверные значения
                    conn.IsActive = true;
                }

                FileInfo tempFile = this.GetTemporaryLocalFile();
                // Writes the current time so the test file is never empty.
                File.WriteAllText(tempFile.FullName, DateTime.Now.ToString(CultureInfo.InvariantCulture));

                // загружаем временный файл в удаленное хранилище
                files.UploadFile(tempFile);

                // удаляем временный файл из удаленного хранилища
                files.DeleteFile(tempFile.Name);
            }
            catch (DestinationException)
            {
                // не обрабатываем исключение допускаемое базовым
                throw;
            }
            catch (Exception ex)
            {
                // Non-destination failures, such as a temporary file I/O error, are wrapped as
                // code 4000.
                throw new DestinationException(MessageCodes.TestError, LocalStrings.S3DestinationExceptionMessage, ex);
            }
            finally
            {
                // Runs on both success and failure, so the test never leaves an inactive
                // connection active.
                if (!oldActiveState)
                {
                    // возвращаем прежнее активное состояние
                    conn.IsActive = false;
                }
            }
        }
    }
}
