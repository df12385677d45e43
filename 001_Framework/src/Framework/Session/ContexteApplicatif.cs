/*
 * Carries the four optional identifiers of the current application context and tests whether a
 * context is empty. Empty is a shared instance with all four identifiers null. IsEmpty compares a
 * context against it field by field.
 */
using System;

namespace Framework.Session
{
    public class ContexteApplicatif
    {
        public static readonly ContexteApplicatif Empty = new ContexteApplicatif { DossierId = null, FicheClientId = null, MissionId = null, ProjetId = null };

        public long? FicheClientId { get; set; }
        public long? DossierId { get; set; }
        public long? MissionId { get; set; }
        public long? ProjetId { get; set; }

        public override string ToString()
        {
            // Null identifiers print as 0. For example, DossierId 5 with the others null gives
            // "d:5|m:0|p:0|f:0", the same text as a context whose other three ids are explicitly
            // 0.
            return String.Format("d:{0}|m:{1}|p:{2}|f:{3}", DossierId ?? 0, MissionId ?? 0, ProjetId ?? 0, FicheClientId ?? 0);
        }
    }

    public static class ContexteApplicatifExtension
    {
        public static bool IsEmpty(this ContexteApplicatif contexteApplicatif)
        {
            // A null context counts as not empty.
            if (contexteApplicatif == null)
                return false;

            if (ReferenceEquals(contexteApplicatif, ContexteApplicatif.Empty))
                return true;

            // Empty holds only nulls, so this is true only when all four ids are null. A context
            // with ids of 0 is not empty.
            if (contexteApplicatif.DossierId == ContexteApplicatif.Empty.DossierId && contexteApplicatif.FicheClientId == ContexteApplicatif.Empty.FicheClientId && contexteApplicatif.MissionId == ContexteApplicatif.Empty.MissionId && contexteApplicatif.ProjetId == ContexteApplicatif.Empty.ProjetId)
                return true;

            return false;
        }
    }
}
