using System.Collections;

namespace Mammonth.Common
{
    /// <summary>
    /// The signed-in administrator, kept in the session.
    /// </summary>
    public class LoginAdminStruct
    {
        public string SessionID { get; set; }
        public string UserName { get; set; }
        public Hashtable AccessPower { get; set; }
        public int RightGroupID { get; set; }
    }
}
