// Stand-in data: the panel's user accounts from users.csv, shared by the SQL Server and gateway
// stand-ins.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace StandIns
{
    public class User
    {
        public int Id;
        public string UserName;
        public int? ParentId;
        public string Password;
        public string[] SenderNumbers;
        public decimal Credit;

        public static string[] Lines(string file) =>
            File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));

        public static List<User> Load() => Lines("users.csv").Skip(1).Select(line => line.Split(',')).Select(f => new User
        {
            Id = int.Parse(f[0]), UserName = f[1], ParentId = f[2] == "" ? (int?)null : int.Parse(f[2]), Password = f[3],
            SenderNumbers = f[4].Split(';'), Credit = decimal.Parse(f[5], CultureInfo.InvariantCulture)
        }).ToList();

        /// <summary>Follows ParentId up from the user; null for an unknown user name.</summary>
        public static int? TopParentId(List<User> users, string userName)
        {
            var user = users.FirstOrDefault(u => u.UserName == userName);
            while (user?.ParentId != null)
                user = users.First(u => u.Id == user.ParentId);
            return user?.Id;
        }
    }
}
