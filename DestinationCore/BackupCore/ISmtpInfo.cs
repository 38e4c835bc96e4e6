namespace Net.Tortevik.BackupCore.Business
{
    /// <summary>
    /// The SMTP settings that mail is sent with; the caller of Email hands them in.
    /// </summary>
    public interface ISmtpInfo
    {
        string AddressTo { get; set; }

        string AddressFrom { get; set; }

        string SmtpServer { get; set; }

        int SmtpPort { get; set; }

        bool EnableSsl { get; set; }

        string SmtpUser { get; set; }

        string SmtpPassword { get; set; }
    }
}
