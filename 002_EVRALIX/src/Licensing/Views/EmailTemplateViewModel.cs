/*
 * Holds the fixed recipient plus a caller-supplied subject and body for a licensing email; none of
 * the three can change after construction.
 */
namespace EVRALIX.Licensing.Views
{
    public sealed class EmailTemplateViewModel : ViewModelBase
    {
        public EmailTemplateViewModel(string subject, string body)
        {
            this.SendTo = "licensing@vendor.example";
            this.Subject = subject;
            this.Body = body;
        }

        public string SendTo { get; }

        public string Subject { get; }

        public string Body { get; }
    }
}
