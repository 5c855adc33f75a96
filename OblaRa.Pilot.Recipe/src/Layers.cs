/*
 * Per-layer processing settings, where each list is stored as one space-separated string attribute
 * for XML and the typed list properties parse or format those strings on every access. The string
 * attributes hold the real state, and Equals and GetHashCode use only them and Enabled, so two
 * objects holding the same numbers in different text forms are unequal.
 */
namespace OblaRa.Pilot.Recipe
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Class to define parameters for layers processing
    /// </summary>
    public class Layers
    {
        public Layers()
        {
        }

        /// <summary>
        /// Copies the flag and the three strings. Strings are immutable, so a later list assignment
        /// on either object replaces only its own string.
        /// </summary>
        public Layers(Layers another)
        {
            this.Enabled = another.Enabled;
            this.RefractiveIndexList = another.RefractiveIndexList;
            this.MaxThicknessList = another.MaxThicknessList;
            this.IntensityTypeList = another.IntensityTypeList;
        }

        /// <summary>
        /// Gets or sets a value indicating whether layers processing is enabled
        /// </summary>
        [XmlAttribute] public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a list with refractive indexes for layers
        /// </summary>
        [XmlIgnore]
        public List<double> RefractiveIndexes
        {
            get
            {
                if (!string.IsNullOrEmpty(this.RefractiveIndexList))
                {
                    // Each access parses a new list, so changing the returned list has no effect
                    // until it is assigned back through the setter. Entries need single spaces
                    // between them; a double space yields an empty entry, and double.Parse then
                    // throws FormatException.
                    return this.RefractiveIndexList.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
                }

                // A null or empty string reads as nine indices of 1, matching the initial
                // attribute value.
                return new List<double>() { 1, 1, 1, 1, 1, 1, 1, 1, 1 };
            }

            set
            {
                List<string> list = new List<string>();
                foreach (double item in value)
                {
                    // Each value is written in invariant culture with three decimals and thousands
                    // separators: 1.3333 becomes "1.333" and 1234.5 becomes "1,234.500". The
                    // getter's double.Parse overload accepts thousands separators, so it still
                    // reads the latter back.
                    list.Add(string.Format(CultureInfo.InvariantCulture, "{0:#,0.000}", item));
                }

                // Assigning an empty list stores an empty string, so the getter then returns the
                // nine-entry default.
                this.RefractiveIndexList = string.Join(" ", list);
            }
        }

        /// <summary>
        /// Gets or sets a list with max thicknesses for layers
        /// </summary>
        [XmlIgnore]
        public List<double> MaxThicknesses
        {
            get
            {
                if (!string.IsNullOrEmpty(this.MaxThicknessList))
                {
                    return this.MaxThicknessList.Split(' ').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToList();
                }

                // A null or empty string reads as nine zeros.
                return new List<double>() { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            }

            set
            {
                List<string> list = new List<string>();
                foreach (double item in value)
                {
                    list.Add(string.Format(CultureInfo.InvariantCulture, "{0:#,0.000}", item));
                }

                this.MaxThicknessList = string.Join(" ", list);
            }
        }

        /// <summary>
        /// Gets or sets a list with intensity types for layers
        /// </summary>
        [XmlIgnore]
        public List<int> IntensityTypes
        {
            get
            {
                if (!string.IsNullOrEmpty(this.IntensityTypeList))
                {
                    // int.Parse uses the current culture and allows no decimals, so an entry such
                    // as "1.0" throws FormatException.
                    return new List<int>(Array.ConvertAll(this.IntensityTypeList.Split(' '), int.Parse));
                }

                return new List<int>() { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            }

            set
            {
                // Integers are joined without formatting, so {0, 2, 1} stores "0 2 1".
                this.IntensityTypeList = string.Join(" ", value);
            }
        }

        /// <summary>
        /// Gets or sets refractive index list
        /// </summary>
        [XmlAttribute] public string RefractiveIndexList { get; set; } = "1 1 1 1 1 1 1 1 1";

        /// <summary>
        /// Gets or sets a max thickness list
        /// </summary>
        [XmlAttribute] public string MaxThicknessList { get; set; } = "0 0 0 0 0 0 0 0 0";

        /// <summary>
        /// Gets or sets an intensity type  list
        /// </summary>
        [XmlAttribute] public string IntensityTypeList { get; set; } = "0 0 0 0 0 0 0 0 0";

        public override bool Equals(object obj)
        {
            Layers other = obj as Layers;
            if (other == null)
            {
                return false;
            }

            if (this.Enabled != other.Enabled)
            {
                return false;
            }

            // Lists compare as text: the default "1 1 1 1 1 1 1 1 1" differs from the "1.000 1.000
            // ..." that the setter writes for the same nine values.
            if (this.RefractiveIndexList != other.RefractiveIndexList)
            {
                return false;
            }

            if (this.MaxThicknessList != other.MaxThicknessList)
            {
                return false;
            }

            if (this.IntensityTypeList != other.IntensityTypeList)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            hash = (hash * 23) + this.Enabled.GetHashCode();
            hash = (hash * 23) + (this.RefractiveIndexList?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.MaxThicknessList?.GetHashCode() ?? 0);
            hash = (hash * 23) + (this.IntensityTypeList?.GetHashCode() ?? 0);
            return hash;
        }
    }
}
