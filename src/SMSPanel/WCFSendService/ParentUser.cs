/*
 * Plain holder pairing a user name with its top parent user id.
 */
namespace SMSPanel.WCFSendService
{
    public class ParentUser
    {
        public string UserName { get; set; }
        public int Id { get; set; }
    }
}
