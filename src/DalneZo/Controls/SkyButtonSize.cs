/*
 * Button sizes; each name is part of the image resource names, as in SkyWhiteHover_Small.
 */
namespace DalneZo.Controls
{
    public enum SkyButtonSize
    {
        Small
    }
}
