/*
 * Sends an HTML notification e-mail to one recipient using the SMTP settings stored in the
 * application settings. It does nothing when no mailer host is configured. The public method first
 * tries a CDO message that is configured field by field. If that throws for any reason, it passes
 * the same arguments to the private overload, which retries through System.Net.Mail with an inline
 * logo. Both paths use SSL, the configured user name and the stored password passed through
 * PatTools.Decode, and a subject read from the language file.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.IO;
using ZalraNia.Helpers.Tools;
using System.Windows.Resources;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.Model
{
    class Mailer
    {
       /// <summary>
       /// The CDO path uses Recipient as the To address and never reads the To argument itself; To
       /// only becomes the display name in the fallback overload.
       /// </summary>
       internal static void SendNotyfication( string Messenge ,  string To , string Recipient)
       {
           try
           {
               // An empty host means mail is turned off. Returning here skips both paths, and the
               // fallback repeats the same check.
               if (string.IsNullOrEmpty(Properties.Settings.Default.MailerHost))
                   return;
               int port = Properties.Settings.Default.MailerPort;
               string adrr = Properties.Settings.Default.MailerHost;
               var msg = new CDO.Message();
               ADODB.Fields fields = msg.Configuration.Fields;
               fields["http://schemas.microsoft.com/cdo/configuration/smtpserver"].Value = adrr;
               fields["http://schemas.microsoft.com/cdo/configuration/smtpserverport"].Value = port;
               fields["http://schemas.microsoft.com/cdo/configuration/sendusing"].Value = CDO.CdoSendUsing.cdoSendUsingPort;
               fields["http://schemas.microsoft.com/cdo/configuration/smtpauthenticate"].Value = CDO.CdoProtocolsAuthentication.cdoBasic;
               fields["http://schemas.microsoft.com/cdo/configuration/sendusername"].Value = Properties.Settings.Default.MailerUserName;
               fields["http://schemas.microsoft.com/cdo/configuration/sendpassword"].Value = PatTools.Decode(Properties.Settings.Default.MailerUserPassword);
               fields["http://schemas.microsoft.com/cdo/configuration/smtpusessl"].Value = "true";
               // Update commits the field values to the message configuration, so it has to run
               // before Send.
               fields.Update();
               msg.From = Properties.Settings.Default.MailerUserName;
               msg.HTMLBody = Messenge;
               msg.To = Recipient;
               msg.Subject = ZalraNiaSettings.Lang.ReadValue("Notyfications","Header");
               msg.Send();
           }
           catch ( Exception e)
           {
               // Any failure, including COM errors from CDO, falls through to the System.Net.Mail
               // overload with the same message and addresses.
               SendNotyfication(Messenge, To, Recipient,e);
           }
       }

        private static void SendNotyfication(string Messenge, string To, string Recipient, Exception ee)
        {
            try
            {
                if (string.IsNullOrEmpty(Properties.Settings.Default.MailerHost))
                    return;
                int port = Properties.Settings.Default.MailerPort;
                using (SmtpClient smtp = new SmtpClient(Properties.Settings.Default.MailerHost, port))
                {

                    smtp.EnableSsl = true;
                    smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
                    // UseDefaultCredentials is cleared before Credentials is assigned, because
                    // changing that flag replaces the Credentials value.
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = new NetworkCredential(Properties.Settings.Default.MailerUserName, PatTools.Decode(Properties.Settings.Default.MailerUserPassword));


                    MailMessage message = new MailMessage();
                    // To supplies the display name shown with the Recipient address.
                    message.To.Add(new MailAddress(Recipient, To));
                    message.From = new MailAddress(Properties.Settings.Default.MailerUserName, "ZalraNia");
                    message.Subject = ZalraNiaSettings.Lang.ReadValue("Notyfications", "Header");
                    message.IsBodyHtml = true;

                    message.Body = Messenge;
                    message.BodyEncoding = UTF8Encoding.UTF8;
                    // The logo is read from the application's own pack resources and is attached
                    // inline only when a resource stream comes back.
                    StreamResourceInfo image = System.Windows.Application.GetResourceStream(new Uri("pack://application:,,,/View/Images/logo.png"));
                    if (image != null)
                    {
                        Attachment inline = new Attachment(image.Stream, "logo.png");
                        inline.ContentDisposition.Inline = true;
                        message.Attachments.Add(inline);
                    }
                    smtp.Send(message);
                }

            }
            catch( Exception de)
            {
                // Errors from the fallback are written to the log between marker lines and
                // swallowed, so the caller never receives an exception from either attempt.
                Logger.LogInfo("Could not send email notyfication\n------------------------ERROR MSG:--------------------------\n");
                Logger.LogError(de);
                Logger.LogInfo("\n--------------------------------------------------------------------------------------------");
            }
        }
    }
}
