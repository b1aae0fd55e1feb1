using System;

namespace SMSPanel.Domain.Models
{
    /// <summary>
    /// One sent or received SMS as the gateways report it.
    /// </summary>
    public class MessageInfo
    {
        public long MessageId { get; set; }
        public string Sender { get; set; }
        public string Receiver { get; set; }
        public string Body { get; set; }
        public DateTime ActionDateTime { get; set; }
        public bool IsRead { get; set; }
    }
}
