/*
 * One localization row: id, optional font, size (-1 when unset) and text.
 */
using UnityEngine;

public class LocalizedRecord
{
    public int Id;
    public Font Font;
    public int FontSize;
    public string Text;
}
