/*
 * A line box element that also carries an acknowledged flag; it reuses LineBoxEle's size and
 * line-width fields, reports no attributes, and its ToString lists the flag with position and
 * size.
 */
namespace NORLETEC.Framework.Forms.Sky
{
    public class AcknowledgmentBox : LineBoxEle
    {
        public override string Name
        {
            get { return "Acknowledgment Box"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        public bool Acknowledged { get; set; }

        public override string ToString()
        {
            return string.Format("AcknowledgmentBox @[{0},{1}], Acknowledged = {5}, Height = {2}, Width = {3}, LineWidth = {4}",
                Position.X, Position.Y, Height, Width, LineWidth, Acknowledged);
        }
    }
}
