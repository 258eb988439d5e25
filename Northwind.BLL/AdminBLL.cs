using System.Linq;
using Northwind.Model;

namespace Northwind.BLL
{
    public class AdminBLL : BaseBLL<Admin>
    {
        public AdminBLL() : base("Name") { }

        /// <summary>
        /// The administrator with that name and password (its MD5), or null.
        /// </summary>
        public Admin Exists(string name, string password)
        {
            return Try(() =>
            {
                Admin admin = Query("SELECT * FROM " + Table + " AS me WHERE me.[Name] = @name AND me.[Password] = @password",
                    "@name", name, "@password", password).FirstOrDefault();
                if (admin == null)
                    lastError = "No administrator has that name and password";
                return admin;
            }, null);
        }

        public Admin GetOneByName(string name)
        {
            return GetOne(name, "single");
        }

        /// <summary>
        /// Changes the password (MD5s) only when the old one matches.
        /// </summary>
        public bool ChengedPwd(string name, string password, string oldPassword)
        {
            Admin admin = Exists(name, oldPassword);
            if (admin == null)
                return false;
            admin.Password = password;
            return UpdateForm(admin, new[] { "Password" });
        }
    }
}
