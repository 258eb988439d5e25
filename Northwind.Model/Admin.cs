namespace Northwind.Model
{
    /// <summary>
    /// An administrator of the back end: name, the MD5 of the password, right group.
    /// </summary>
    public class Admin
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public int RightGroupID { get; set; }
    }
}
