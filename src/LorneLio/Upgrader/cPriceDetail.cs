/*
 * Carries four strings for a sale price: two price descriptions plus a language code and a country
 * code, with no logic beyond plain get and set. XmlSerializer reads and writes it through the
 * public properties, and the private fields only back those properties.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace LorneLio.Upgrader
{
    /// <summary>
    /// XmlType renames this class's XML type, and XmlSerializer also needs the implicit public
    /// parameterless constructor, so adding a constructor with parameters means declaring an empty
    /// one too.
    /// </summary>
    [Serializable]
    [XmlType(TypeName = "ACTPD")]
    public class cPriceDetail
    {
        /// <summary>
        /// Fields start null, and XmlSerializer leaves null string members out of its output.
        /// </summary>
        string salePriceDesc;

        string salePriceFoundDesc;

        string langcode;

        string countryCode;


        public string SalePriceDesc {
            // NoInlining stops the JIT from inlining these accessors, and the setters store any
            // value as given, null or empty included.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return salePriceDesc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                salePriceDesc = value;
            }
        }

        public string SalePriceFoundDesc {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return salePriceFoundDesc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                salePriceFoundDesc = value;
            }
        }

        public string Langcode {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return langcode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                langcode = value;
            }
        }

        /// <summary>
        /// Stored without any format check.
        /// </summary>
        public string CountryCode {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return countryCode;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                countryCode = value;
            }
        }
    }

}
