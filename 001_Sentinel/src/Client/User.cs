using System;

namespace Client
{
    public class User
    {
        public String Ydernr { get; set; }
        public String Init { get; set; }


        /// <summary>
        /// This string is the identity. Equals and GetHashCode compare it, so changing Ydernr or
        /// Init while the user sits in a HashSet breaks lookups.
        /// </summary>
        public override string ToString()
        {
			return Ydernr + " " + Init;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            // Requires an exact type match, so a subclass instance never equals a User.
            if (obj.GetType() != typeof(User)) return false;
            return obj.ToString() == ToString();
        }

        public static bool operator ==(User a, User b)
        {
            // If both are null, or both are same instance, return true.
            if (object.ReferenceEquals(a, b))
                return true;

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
                return false;

            return a.Equals(b);
        }

        public static bool operator !=(User a, User b)
        {
            return !(a == b);
        }
    }
}
