using System;
using System.Net.Mail;
using Common.GlobalProperties;

namespace Common.Helper
{
    /// <summary>
    /// Sends mail through the SMTP server of the settings.
    /// </summary>
    public static class MailHelper
    {
        /// <summary>
        /// Sends a mail with one attachment; mailTo and mailCc may hold several addresses split by ';'.
        /// </summary>
        public static void SendEmail(string subject, string body, string attachmentPath, string mailTo, string mailCc)
        {
            var settings = GlobalServerProperty.Instance();

            // Disposing the message releases the attachment, so the caller can delete the file.
            using (var message = new MailMessage { From = new MailAddress(settings.SmtpSender), Subject = subject, Body = body })
            using (var client = new SmtpClient(settings.SmtpHost, settings.SmtpPort))
            {
                foreach (var address in (mailTo ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    message.To.Add(address);
                foreach (var address in (mailCc ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    message.CC.Add(address);
                message.Attachments.Add(new Attachment(attachmentPath));

                client.Send(message);
            }
        }
    }
}
