/*
 * Describes one kind of user attribute: its database id, SettingType, name and role and hidden
 * flags. The constructor sets all of these once, and virtual getters expose them so subclasses may
 * override them.
 */
namespace Obrovio.Common.Security
{
	/// <summary>
	/// Base class for attributes.
	/// </summary>
	public class UserAttribute
	{
		int id;
		Obrovio.Common.Settings.SettingType type;
		string name;
        bool isRoleAttribute;
        bool isHidden;

        public UserAttribute(int id, Obrovio.Common.Settings.SettingType type, string name, bool isRoleAttribute = false, bool isHidden=false)
		{
			this.id = id;
			this.type = type;
			this.name = name;
            this.isRoleAttribute = isRoleAttribute;
            this.isHidden = isHidden;
        }

        public virtual int Id
        {
            get { return id; }
        }

        public virtual Obrovio.Common.Settings.SettingType Type
        {
            get { return type; }
        }

        public virtual string Name
        {
            get { return name; }
        }

        public virtual bool IsRoleAttribute
        {
            get { return isRoleAttribute; }
        }

        public virtual bool IsHidden
        {
            get { return isHidden; }
        }

        /// <summary>
        /// Builds an attribute with id 0; UserAttributes.Create sends only the name, type and role
        /// flag to the database, so this id is never stored.
        /// </summary>
        public static UserAttribute Create(Obrovio.Common.Settings.SettingType Type, string name, bool isRoleAttribute = false, bool isHidden = false)
        {
            return new UserAttribute(0, Type, name, isRoleAttribute, isHidden);
        }

    }
}
