/*
 * Records a bullet element with a diameter and no attributes; it has no ToString override.
 */
namespace NORLETEC.Framework.Forms.Sky
{
    public class ReviewMasterBulletEle : Element
    {
        public override string Name
        {
            get { return "Review Master Bullet"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        public int Diameter { get; set; }
    }
}
