/*
 * Lists placeholder snippets for registered types by reflection. For each public field or property
 * it adds a pair: key "Type - Member" and value "[Type.Member]". It follows member types into
 * element types, generic arguments and non-System classes. Reads and writes of the type list are
 * locked on this instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Obrovio.Common.Mail
{
    public class EMailsSnippets
    {
        #region Private fields

        private List<Type> types;

        #endregion

        #region Constructors

        public EMailsSnippets()
        {
            types = new List<Type>();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns the same list instance; callers add the types whose snippets GetFields should
        /// produce.
        /// </summary>
        public List<Type> Objects
        {
            get { lock(this) return types; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Matches by prefix on the key, so "Order" counts as present once "OrderItem - Id" exists.
        /// A type counts only after at least one of its members has been listed.
        /// </summary>
        private bool CollectionContainsClass(List<KeyValuePair<string, string>> keys, Type type)
        {
            for(int i = 0; i < keys.Count; i++)
                if(keys[i].Key.StartsWith(type.Name)) return true;
            return false;
        }

        /// <summary>
        /// The key is added before recursing, so a type with a member of its own type stops after
        /// one level. A generic reference type recurses into its first type argument only
        /// (List&lt;Item&gt; into Item); an array recurses into its element type. Any class outside
        /// System namespaces then recurses into the type itself.
        /// </summary>
        private void GetCodeSnippets(List<KeyValuePair<string, string>> keys, Type type, MemberInfo mi)
        {
            FieldInfo fi; PropertyInfo pi; Type t = null;

            keys.Add(new KeyValuePair<string, string>(type.Name + " - " + mi.Name, "[" + type.Name + "." + mi.Name + "]"));

            fi = mi as FieldInfo;
            pi = mi as PropertyInfo;

            if(fi != null) t = fi.FieldType;
            if(pi != null) t = pi.PropertyType;

            if(t.IsGenericType && !t.IsValueType) { if(!CollectionContainsClass(keys, t.GetGenericArguments()[0])) GetCodeSnippets(keys, t.GetGenericArguments()[0]); }
            else if(t.IsArray) { if(!CollectionContainsClass(keys, t.GetElementType())) GetCodeSnippets(keys, t.GetElementType()); }

            if(t.IsClass && !t.FullName.StartsWith("System") && !CollectionContainsClass(keys, t))
                GetCodeSnippets(keys, t);
        }

        /// <summary>
        /// Covers public instance and static fields and properties only, because the parameterless
        /// GetFields and GetProperties overloads are used; null is ignored.
        /// </summary>
        private void GetCodeSnippets(List<KeyValuePair<string, string>> keys, Type type)
        {
            if(type != null)
            {
                foreach(FieldInfo fi in type.GetFields())
                    GetCodeSnippets(keys, type, fi);
                foreach(PropertyInfo pi in type.GetProperties())
                    GetCodeSnippets(keys, type, pi);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Builds a new list on each call, so repeated calls do not accumulate entries.
        /// </summary>
        public List<KeyValuePair<string, string>> GetFields()
        {
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
            lock(this)
            {
                foreach(Type t in types)
                    GetCodeSnippets(keys, t);
            }
            return keys;
        }
        #endregion
    }
}
