/*
 * Groups text, block, block background, background, board and UI colours as plain fields.
 */
using UnityEngine;
public class ColorScheme {
    public Color PrimaryTextColor;
    public Color SecondaryTextColor;

    public Color OpenBlockColor;
    public Color ClosedBlockColor;

    public Color OpenBlockBgColor;
    public Color ClosedBlockBgColor;

    public Color BgColor;
    public Color BoardColor;
    public Color UIColor;
}
