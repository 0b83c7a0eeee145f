/*
 * Reads and writes user roles. It builds Role objects from rows of the role functions, lists a
 * user's role ids and the logins in a role, and creates, updates and deletes roles and user-role
 * links through stored procedures. Each role row carries its attributes as an XML string.
 * GetRoleFromDataRow decodes that string with two delegates: one maps an attribute id to its
 * definition, the other turns the text value into a typed value. The parameterless overloads take
 * both delegates from the current membership provider. Bulk link changes go as one XML document of
 * Login/RoleId items, except removals when XML updates are disabled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Data.SqlClient;
using Obrovio.Common.DAL;

namespace Obrovio.Common.Security
{
    public class RoleDALBase : DatabaseAccess
    {
        #region Methods

        public virtual Dictionary<string, Role> GetRoles(int applicationId)
        {
            return GetRoles(applicationId,
                ApplicationContext.Current.MembershipProvider.UserAttributes.Get,
                UserAttributes.UserAttributeToProperType);
        }

        /// <summary>
        /// Keys the result by role name, so ToDictionary throws ArgumentException if two returned
        /// rows share a name.
        /// </summary>
        public Dictionary<string, Role> GetRoles(int applicationId,
            Func<int, UserAttribute> getUserAttribute, Func<int, object, int, int, object> userAttributeToProperType)
        {
            return GetDataTable("select * from [dbo].[UserRoles_Get](@ApplicationId)", false,
                new SqlParameter("@ApplicationId", applicationId))
                .AsEnumerable()
                .Select(row => GetRoleFromDataRow(row, getUserAttribute, userAttributeToProperType))
                .ToDictionary(key => key.Name, value => value);
        }

        public virtual List<Role> GetRoles()
        {
            return GetRoles(
                ApplicationContext.Current.MembershipProvider.UserAttributes.Get,
                UserAttributes.UserAttributeToProperType);
        }

        public List<Role> GetRoles(Func<int, UserAttribute> getUserAttribute,
            Func<int, object, int, int, object> userAttributeToProperType)
        {
            // Reads every role from the UserRoles_All view with no parameters, keeping the row
            // order as a list.
            return GetDataTable("SELECT * FROM dbo.UserRoles_All", false, null)
                .AsEnumerable()
                .Select(row => GetRoleFromDataRow(row, getUserAttribute, userAttributeToProperType))
                .ToList();
        }

        /// <summary>
        /// Keeps only the URO_UserRoleId column of each row, converted with Convert.ToInt32.
        /// </summary>
        public List<int> GetRolesForUser(int applicationId, string username)
        {
            return
                GetDataTable("select * from [dbo].[UserRoles_GetForUser](@ApplicationId, @Login)", false,
                    new SqlParameter("@ApplicationId", applicationId),
                    new SqlParameter("@Login", username))
                    .AsEnumerable()
                    .Select(row => Convert.ToInt32(row["URO_UserRoleId"])).ToList();
        }

        public void AddUsersToRoles(int applicationId, params KeyValuePair<string, int>[] pairs)
        {
            // Example: pairs (ann, 3) and (bob, 5) give an Items root holding two elements named
            // by XmlItem, with Login="ann" RoleId="3" and Login="bob" RoleId="5". No pairs gives
            // an empty Items element.
            XElement elem =
                new XElement("Items",
                    pairs.Select(pair =>
                        new XElement(XmlItem,
                            new XAttribute("Login", pair.Key),
                            new XAttribute("RoleId", pair.Value))));

            ExecuteStoredProcedure(
                "[dbo].[UserRoles_AddUsers]", 
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@Xml", new System.Data.SqlTypes.SqlXml(elem.CreateReader())));
        }

        public int CreateRole(int applicationId, string roleName, string description, string activeDirectoryGroupName)
        {
            // The new role id comes from the procedure's return value, not from an output
            // parameter.
            var parsReturn = CreateReturn(SqlDbType.Int);
            
            ExecuteStoredProcedure(
                "[dbo].[UserRoles_CreateRole]", 
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@RoleName", roleName),
                new SqlParameter("@Description", description),
                new SqlParameter("@ActiveDirectoryGroupName", activeDirectoryGroupName ?? (object)DBNull.Value), 
                parsReturn);

            return SqlParameterEx.GetValue<int>(parsReturn);
        }

        public bool DeleteRole(int applicationId, string roleName, bool throwOnPopulatedRole)
        {
            SqlParameter parsReturn = SqlParameterEx.CreateOutput("@Result_Throw", SqlDbType.Bit);

            ExecuteStoredProcedure(
                "[dbo].[UserRoles_DeleteRole]", 
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@RoleName", roleName),
                new SqlParameter("@ThrowOnPopulatedRole", throwOnPopulatedRole),
                parsReturn);
            
            return !SqlParameterEx.GetValue<bool>(parsReturn);
        }

        public string[] GetUsersInRole(int applicationId, int roleId, string username)
        {
            return GetDataTable("select * from [dbo].[UserRoles_GetUsersInRole](@ApplicationId, @RoleId, @Login)", false,
                new SqlParameter("@ApplicationId", applicationId),
                new SqlParameter("@RoleId", roleId),
                new SqlParameter("@Login", string.IsNullOrEmpty(username) ? DBNull.Value : (object)username))
                .AsEnumerable()
                .Select(row => row["USR_Login"].ToString())
                .ToArray();
        }

        public void RemoveUsersFromRoles(int applicationId, params KeyValuePair<string, int>[] pairs)
        {
            // The provider's flag picks between one batched XML call and a separate procedure call
            // per pair.
            if (MembershipProvider.ALLOW_XML_UPDATE)
            {
                XElement elem =
                    new XElement("Items",
                        pairs.Select(pair =>
                            new XElement(XmlItem,
                                new XAttribute("Login", pair.Key),
                                new XAttribute("RoleId", pair.Value))));

                ExecuteStoredProcedure(
                    "[dbo].[UserRoles_RemoveUsers]", 
                    cmd => cmd.ExecuteNonQuery(),
                    new SqlParameter("@ApplicationId", applicationId),
                    new SqlParameter("@Xml", new System.Data.SqlTypes.SqlXml(elem.CreateReader())));
            }
            else
            {
                // Each pair is its own call, so N pairs cost N round trips.
                foreach (var item in pairs)
                    ExecuteStoredProcedure(
                        "[dbo].[UserRoles_RemoveUsers_Simple]", 
                        cmd => cmd.ExecuteNonQuery(),
                        new SqlParameter("@ApplicationId", applicationId),
                        new SqlParameter("@Login", item.Key),
                        new SqlParameter("@RoleId", item.Value));
            }
        }

        /// <summary>
        /// attributesXml is forwarded exactly as the caller built it. A null group name is sent as
        /// DBNull.
        /// </summary>
        public void UpdateRole(int roleId, string name, string description, string activeDirectoryGroupName, System.Data.SqlTypes.SqlXml attributesXml)
        {
            ExecuteStoredProcedure(
                "dbo.UserRoles_Update", 
                cmd => cmd.ExecuteNonQuery(),
                new SqlParameter("@URO_Name", name),
                new SqlParameter("@URO_Description", description),
                new SqlParameter("@URO_UserRoleId", roleId),
                new SqlParameter("@URO_ActiveDirectoryGroupName", activeDirectoryGroupName ?? (object)DBNull.Value),
                new SqlParameter("@AttributesXml", attributesXml));
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Every Attribute element at any depth is read. Its XmlId attribute is parsed as an int
        /// twice, and its Value attribute goes to the converter together with 0 and the role id. A
        /// non-numeric id makes int.Parse throw, and a missing attribute makes .Value throw
        /// NullReferenceException.
        /// </summary>
        private Role GetRoleFromDataRow(DataRow row, Func<int, UserAttribute> getUserAttribute, Func<int, object, int, int, object> userAttributeToProperType)
        {
            Dictionary<string, RoleAttribute> attrs = new Dictionary<string, RoleAttribute>();
            string str = row["Attributes"] as string;
            if (!string.IsNullOrEmpty(str))
            {
                IEnumerable<RoleAttribute> result =
                    XElement.Parse(str).XPathSelectElements("//Attribute").Select(attributeNode =>
                       new RoleAttribute(getUserAttribute(int.Parse(attributeNode.Attribute(XmlId).Value)),
                           userAttributeToProperType(
                               int.Parse(attributeNode.Attribute(XmlId).Value),
                               attributeNode.Attribute("Value").Value, 0,
                               Convert.ToInt32(row["URO_UserRoleId"]))));

                // The filter runs after each RoleAttribute is built, so ids with no definition
                // still pass through the converter before being dropped. The survivors are keyed
                // by definition name, and duplicate names throw.
                attrs = result.Where(ua => ua.Attribute != null).ToDictionary(ua => ua.Attribute.Name);
            }
            // Direct casts need exact column types: APP_ApplicationId must be a tinyint to unbox
            // as byte. NULL in any cast column except URO_ActiveDirectoryGroupName throws
            // InvalidCastException.
            return new Role((int)row["URO_UserRoleId"], (string)row["URO_Name"], (byte)row["APP_ApplicationId"],
                (string)row["URO_Description"],
                row.IsNull("URO_ActiveDirectoryGroupName") ? null : (string)row["URO_ActiveDirectoryGroupName"],
                (int)row["NumberOfUsersInRole"], attrs);
        }

        #endregion
    }
}
