/*
 * Represents workflow statuses as integer constants 0 to 11 and converts between those numbers and
 * their names. GetValue parses a name case-insensitively and GetName gives the canonical spelling
 * back. GetNames yields all twelve names in numeric order, so the position of a name in that
 * sequence equals its value. GetValue and GetName throw ArgumentOutOfRangeException for anything
 * they do not list.
 */
using System;
using System.Collections.Generic;

namespace Solridex.InSync.Common
{
    /// <summary>
    /// Plain int constants rather than an enum, so values arrive and leave as ordinary integers and
    /// can serve as switch case labels below. An int outside 0 to 11 is rejected only when it
    /// reaches GetName.
    /// </summary>
    public static class WorkflowStatuses
    {
        public const int Received = 0;
        public const int Undelivered = 1;
        public const int ClientQA = 2;
        public const int Review = 3;
        public const int Review2 = 4;
        public const int Preliminary = 5;
        public const int Referral = 6;
        public const int Final = 7;
        public const int Final2 = 8;
        /// <summary>
        /// SearchAll and the two combined constants follow the single statuses and are parsed and
        /// named the same way.
        /// </summary>
        public const int SearchAll = 9;
        public const int ReviewandReview2 = 10;
        public const int FinalandFinal2 = 11;

        /// <summary>
        /// Upper-cases with the invariant culture before matching, so "review2" and "Review2" both
        /// return 4. A null name throws NullReferenceException at ToUpperInvariant, and spaced
        /// forms such as "Client QA" are not accepted.
        /// </summary>
        public static int GetValue(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "RECEIVED":
                    return WorkflowStatuses.Received;
                case "UNDELIVERED":
                    return WorkflowStatuses.Undelivered;
                case "CLIENTQA":
                    return WorkflowStatuses.ClientQA;
                case "REVIEW":
                    return WorkflowStatuses.Review;
                case "REVIEW2":
                    return WorkflowStatuses.Review2;
                case "PRELIMINARY":
                    return WorkflowStatuses.Preliminary;
                case "REFERRAL":
                    return WorkflowStatuses.Referral;
                case "FINAL":
                    return WorkflowStatuses.Final;
                case "FINAL2":
                    return WorkflowStatuses.Final2;
                case "SEARCHALL":
                    return WorkflowStatuses.SearchAll;
                case "REVIEWANDREVIEW2":
                    return WorkflowStatuses.ReviewandReview2;
                case "FINALANDFINAL2":
                    return WorkflowStatuses.FinalandFinal2;
                default:
                    throw new ArgumentOutOfRangeException("name");
            }
        }

        /// <summary>
        /// Inverse of GetValue: every returned name parses back to the same number, for example 10
        /// gives "ReviewandReview2". Any value outside 0 to 11 throws.
        /// </summary>
        public static string GetName(int value)
        {
            switch (value)
            {
                case WorkflowStatuses.Received:
                    return "Received";
                case WorkflowStatuses.Undelivered:
                    return "Undelivered";
                case WorkflowStatuses.ClientQA:
                    return "ClientQA";
                case WorkflowStatuses.Review:
                    return "Review";
                case WorkflowStatuses.Review2:
                    return "Review2";
                case WorkflowStatuses.Preliminary:
                    return "Preliminary";
                case WorkflowStatuses.Referral:
                    return "Referral";
                case WorkflowStatuses.Final:
                    return "Final";
                case WorkflowStatuses.Final2:
                    return "Final2";
                case WorkflowStatuses.SearchAll:
                    return "SearchAll";
                case WorkflowStatuses.ReviewandReview2:
                    return "ReviewandReview2";
                case WorkflowStatuses.FinalandFinal2:
                    return "FinalandFinal2";
                default:
                    throw new ArgumentOutOfRangeException("value");
            }
        }

        /// <summary>
        /// Lazy iterator: names are produced one at a time as the caller enumerates, in numeric
        /// order from Received to FinalandFinal2. Each new pass restarts from the first name.
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Received);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Undelivered);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.ClientQA);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Review);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Review2);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Preliminary);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Referral);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Final);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.Final2);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.SearchAll);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.ReviewandReview2);
            yield return WorkflowStatuses.GetName(WorkflowStatuses.FinalandFinal2);
        }
    }
}
