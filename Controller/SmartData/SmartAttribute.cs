/*
 * Holds one decoded SMART attribute: its id, its id in hex, its name, the current and worst
 * values, the threshold, a status byte and two raw bytes. Smart.FromBytes fills it through the
 * setters, and RawValue offers the raw bytes as text.
 */
using System;

namespace Controller.SmartData
{
    public class SmartAttribute
    {
        /// <summary>
        /// Each field backs the matching property with no checks, so any byte or string, including
        /// null, is stored as given.
        /// </summary>
        private byte id;
        private string hexId;
        private string name;
        private byte value;
        private byte rawValue1;
        private byte rawValue2;
        private byte threshold;
        private byte worst;
        private byte status;


        public byte Id
        {
            get { return id; }
            set { id = value; }
        }

        public string HexId
        {
            get { return hexId; }
            set { hexId = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The setter writes this.value because the implicit setter parameter, also named value,
        /// hides the field.
        /// </summary>
        public byte Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public byte RawValue1
        {
            get { return rawValue1; }
            set { rawValue1 = value; }
        }

        public byte RawValue2
        {
            get { return rawValue2; }
            set { rawValue2 = value; }
        }

        /// <summary>
        /// Read-only and computed on each call from the two raw bytes in decimal, joined by a
        /// space: raw bytes 5 and 1 give "5 1". It is not a combined number.
        /// </summary>
        public string RawValue
        {
            get
            {
                return RawValue1.ToString() + " " + RawValue2.ToString();
            }
        }

        /// <summary>
        /// Stays 0 unless the SMART threshold record carries the same id at the same position.
        /// </summary>
        public byte Threshold
        {
            get { return threshold; }
            set { threshold = value; }
        }

        public byte Worst
        {
            get { return worst; }
            set { worst = value; }
        }

        public byte Status
        {
            get { return status; }
            set { status = value; }
        }
    }
}
