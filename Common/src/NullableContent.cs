/*
 * Makes every instance of a stateless sealed class equal to every other instance, while null is
 * never equal to an instance. The equality overloads and operators agree, the hash is constant,
 * and ToString yields only the type name.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Common
{
    public sealed class NullableContent
    {
        public NullableContent()
        { }


        public override string ToString()
        {
            StringBuilder content = new StringBuilder();
            content.Append(this.GetType().Name);

            return content.ToString();
        }


        /// <summary>
        /// A constant hash stays consistent with Equals, because all instances compare equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            NullableContent content = obj as NullableContent;
            // Casting to object makes this a reference null test instead of a call to the
            // overloaded operator.
            if ((object)content == null)
            {
                return false;
            }
            return Equals(content);
        }

        public bool Equals(NullableContent target)
        {
            return true;
        }

        public static bool operator ==(NullableContent a, NullableContent b)
        {
            // Two nulls, or the same reference, are equal here, and one null alone gives false.
            if (Object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(NullableContent a, NullableContent b)
        {
            return !(a == b);
        }
    }

}
