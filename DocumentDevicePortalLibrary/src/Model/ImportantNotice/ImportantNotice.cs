/*
 * Describes a notice with an importance grade and optional serial-number ranges, and decides
 * whether it applies to a given serial number. A notice applies when any of its ranges contains
 * the serial, and SerialNoRange checks this with inclusive ordinal string bounds.
 */
using System;
using System.Collections.Generic;

namespace DocumentDevicePortalLibrary.Model.ImportantNotice
{
    public class ImportantNotice
    {
        public enum IMPORTANCE
        {
            A = 0,
            B,
            C,
            NONE
        };

        public string ID { get; set; }
        public DateTime? UpdateDateTime { get; set; }

        public IMPORTANCE NoticeImportance { get; set; }

        public string Importance { set; get; }

        public string RelateURL { get; set; }

        public List<SerialNoRange> SerialNoRange { get; set; }

        public bool IsHit(string SerialNo)
        {
            // A missing range list means the notice applies to every serial; an empty list matches
            // none.
            if (null == this.SerialNoRange)
            {
                return true;
            }

            return this.SerialNoRange.Exists(x => x.IsHit(SerialNo));
        }

        public void SetImportance(string importance)
        {
            this.Importance = importance;

            // Matching is exact and case-sensitive. Any other text, including null, maps to NONE,
            // which has the highest enum value.
            switch (importance)
            {
                case ("A"):
                    this.NoticeImportance = IMPORTANCE.A;
                    break;
                case ("B"):
                    this.NoticeImportance = IMPORTANCE.B;
                    break;
                case ("C"):
                    this.NoticeImportance = IMPORTANCE.C;
                    break;
                default:
                    this.NoticeImportance = IMPORTANCE.NONE;
                    break;
            }
        }
    }

    public class SerialNoRange
    {
        public string From { set; get; }
        public string To { get; set; }

        public bool IsHit(string SerialNo)
        {
            // True when From <= SerialNo <= To in ordinal order. For example, From "A100" and To
            // "A199" hit "A150" but not "A2", because the comparison goes character by character.
            return (!(0 < string.Compare(From, SerialNo, System.StringComparison.Ordinal)) &&
                !(0 > string.Compare(To, SerialNo, System.StringComparison.Ordinal)));
        }
    }

}
