/*
 * Represents a three-valued permission as a byte, with 0 for NotSet, 1 for NotAllowed and 2 for
 * Allowed, exposed as shared static instances. Equals, ==, != and the hash code compare only that
 * byte, so a new instance built from 2 equals Allowed. Implicit conversions turn a state into its
 * byte, into a nullable bool (Allowed gives true, NotAllowed gives false, anything else gives
 * null), or into a plain bool that is true only for Allowed.
 */
using System;

namespace Obrovio.Common.Security.ACLs
{
    /// <summary>
    /// Class for ACL security values. 
    /// </summary>
    [Serializable]
    public class ACLSecurityState
    {
        public static ACLSecurityState NotSet = new ACLSecurityState((byte)0);
        public static ACLSecurityState NotAllowed = new ACLSecurityState((byte)1);
        public static ACLSecurityState Allowed = new ACLSecurityState((byte)2);

        protected bool Equals(ACLSecurityState other)
        {
            return State == other.State;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ACLSecurityState) obj);
        }

        public override int GetHashCode()
        {
            return State.GetHashCode();
        }

        /// <summary>
        /// Any byte is accepted, so values above 2 can exist; they equal none of the shared states,
        /// and ToString prints the number.
        /// </summary>
        private byte State { get; set; }

		public ACLSecurityState()
		{
			// The cast goes through the implicit byte conversion, giving 0.
			State = (byte)NotSet;
		}

		public ACLSecurityState(byte state)
        {
            this.State = state;
        }

        public ACLSecurityState(bool? state)
        {
            if (!state.HasValue)
                this.State = (byte)NotSet;
            else
            {
                if (state.Value)
                    this.State = (byte)Allowed;
                else
                    this.State = (byte)NotAllowed;
            }
        }

        /// <summary>
        /// A byte other than 1 or 2 converts to null, the same as NotSet.
        /// </summary>
        public static implicit operator bool? (ACLSecurityState securityState)
        {
            if (securityState.State == (byte) Allowed)
                return true;
            else if (securityState.State == (byte) NotAllowed)
                return false;
            else
                return null;
        }

        public static implicit operator byte (ACLSecurityState securityState)
        {
            return securityState.State;
        }

        /// <summary>
        /// NotSet and NotAllowed both give false, so callers of this conversion lose the difference
        /// between unset and denied.
        /// </summary>
        public static implicit operator bool (ACLSecurityState securityState)
	    {
            return securityState.State == (byte)Allowed;
	    }

        /// <summary>
        /// Two nulls are equal and a single null is not; otherwise the bytes decide.
        /// </summary>
        public static bool operator ==(ACLSecurityState obj1, ACLSecurityState obj2)
        {
            if (ReferenceEquals(obj1, obj2))
                return true;

            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
                return false;

            if (obj1.State == obj2.State)
                return true;
            else
                return false;
        }
                
        public static bool operator !=(ACLSecurityState obj1, ACLSecurityState obj2)
        {
            return !(obj1 == obj2);
        }

        public override string ToString()
        {
            if (State == Allowed.State)
            {
                return "Allowed";
            }
            else if (State == NotAllowed.State)
            {
                return "NotAllowed";
            }
            else if (State == NotSet.State)
            {
                return "NotSet";
            }
            else
            {
                return State.ToString();
            }
        }
    }
}
