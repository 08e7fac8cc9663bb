/*
 * Lays out a fixed-size results dialog in code, then fills it from one RuleResults, taking the
 * counts text from ResultsCountsBuilder.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NORLETEC.CommServices.Rules
{
	/// <summary>
	/// Shows the outcome of one rule run: the rule set's name and description and the message
	/// counts. OK answers DialogResult.OK; the override button, shown only where overriding is
	/// allowed, answers DialogResult.Ignore.
	/// </summary>
	internal class RmResultsDialog : Form
	{
		internal Label NameLabel;
		internal Label DescriptionLabel;
		internal Label CountsLabel;
		internal Button OkButton;
		internal Button OverrideButton;

		public RmResultsDialog(RuleResults ruleResults, bool allowOverride)
		{
			// Must run first: it creates the labels and buttons that the following lines set, and
			// they are null before it.
			InitializeComponent();

			NameLabel.Text = ruleResults.RuleName;
			DescriptionLabel.Text = ruleResults.Description;
			CountsLabel.Text = new ResultsCountsBuilder().Build(ruleResults);
			OverrideButton.Visible = allowOverride;
		}

		private void InitializeComponent()
		{
			NameLabel = new Label { Name = "NameLabel", Location = new Point(12, 12), Size = new Size(360, 20), Font = new Font(Font, FontStyle.Bold) };
			DescriptionLabel = new Label { Name = "DescriptionLabel", Location = new Point(12, 36), Size = new Size(360, 40) };
			CountsLabel = new Label { Name = "CountsLabel", Location = new Point(12, 80), Size = new Size(360, 40) };
			OkButton = new Button { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Location = new Point(297, 128), Size = new Size(75, 23) };
			OverrideButton = new Button { Name = "OverrideButton", Text = "Override", DialogResult = DialogResult.Ignore, Location = new Point(216, 128), Size = new Size(75, 23) };

			SuspendLayout();
			Text = "Rule Results";
			ClientSize = new Size(384, 163);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = OkButton;
			Controls.AddRange(new Control[] { NameLabel, DescriptionLabel, CountsLabel, OverrideButton, OkButton });
			ResumeLayout(false);
		}
	}
}
