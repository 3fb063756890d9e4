/*
 * Sends one HTML email through the SMTP host and port read from appSettings. Any failure from Send
 * reaches the caller, and both objects are disposed.
 */
using System.Net.Mail;
namespace caxtLib
{
    public class clEmail
    {
        public void envioTeste( string para, string assunto, string de, string mensagem )
        {
            using( MailMessage email = new MailMessage( de, para, assunto, mensagem ) )
            using( SmtpClient smtp = new SmtpClient( System.Configuration.ConfigurationManager.AppSettings["smtpHost"], System.Convert.ToInt32( System.Configuration.ConfigurationManager.AppSettings["smtpPort"] ) ) )
            {
                email.IsBodyHtml = true;
                smtp.Send( email );
            }
        }
    }
}
