/*
 * Holds one rule-check outcome: its level, rule ids, response flags and type, texts and the
 * acknowledgement and user-response state, all exposed through IRMResult. A new instance starts at
 * warning level with empty texts, and ToString condenses the main fields into one line.
 */
using System;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.FileSystem
{
    internal class RMResult : IRMResult
    {
        /// <summary>
        /// Shared instance built by the parameterless constructor, so it has warning level, zero
        /// ids and empty texts.
        /// </summary>
        public static readonly RMResult Empty = new RMResult();
        /// <summary>
        /// ResponseItemData and ResponseCurrentData are not set here and stay null, unlike the
        /// other strings.
        /// </summary>
        public RMResult() {
            RuleLevel               = RMRuleLevels.Warning;
            ResponseText            = string.Empty;
            AcknowledgementText     = string.Empty;
            UserResponseText        = string.Empty;
            DlrName                 = string.Empty;
            DlrDate                 = string.Empty;
            PlaylistDate            = string.Empty;
        }

        #region Implementation of IRMResult

        public RMRuleLevels RuleLevel { get; set; }

        public int RuleId { get; set; }

        public int RuleIdEx { get; set; }

        public string DlrDate { get; set; }

        public string PlaylistDate { get; set; }

        public int Reserved1 { get; set; }

        public int Reserved2 { get; set; }

        public short ResponseFlags { get; set; }

        public short ResponseType { get; set; }

        public string ResponseText { get; set; }

        public string AcknowledgementText { get; set; }

        public bool Acknowledged { get; set; }

        public bool UserResponseRequired { get; set; }

        public string UserResponseText { get; set; }

        public string DlrName { get; set; }

        public string ResponseItemData { get; set; }

        public string ResponseCurrentData { get; set; }

        public bool HasAcknowledgement
        {
            // A new result reports false, because the constructor sets AcknowledgementText to an
            // empty string.
            get { return !string.IsNullOrEmpty(AcknowledgementText); }
        }
        #endregion

        #region Overrides of Object

        public override string ToString() {
            // For level Warning, rule 12, flags 0, type 1 and text Disk full, this gives
            // [Warning:12], [0:1] - "Disk full".
            return string.Format("[{0}:{1}], [{2}:{3}] - \"{4}\"", RuleLevel, RuleId, ResponseFlags, ResponseType, ResponseText);
        }

        #endregion
    }
}
