/*
 * Holds one profile (id, name, a day, month and year, and a gender) plus the device identifier
 * read at construction. ToString flattens all of them into one string with "@@" between fields.
 */
using UnityEngine;
using System;
using System.Text;

[Serializable]
public class Profil
{
    
    public int profilId;
    public string deviceId;
    public string name;
    public int day;
    public int month;
    public int year;
    public Enums.Gender gender;

    public Profil(int _id, string _name, int _day, int _mounth, int _year, Enums.Gender _gender)
    {
        profilId = _id;
        // deviceId is never a parameter; it is always this device's
        // SystemInfo.deviceUniqueIdentifier.
        deviceId = SystemInfo.deviceUniqueIdentifier;
        name = _name;
        day = _day;
        month = _mounth;
        year = _year;
        gender = _gender;
    }

    public override string ToString()
    {
        // Fields are joined in a fixed order, with gender written as its int value. Id 3, device
        // D, name X, 1/2/2000 and gender 1 give "3@@D@@X@@1@@2@@2000@@1".
        string del = "@@";
        StringBuilder builder = new StringBuilder();
        builder.Append(profilId);
        builder.Append(del);
        builder.Append(deviceId);
        builder.Append(del);
        builder.Append(name);
        builder.Append(del);
        builder.Append(day);
        builder.Append(del);
        builder.Append(month);
        builder.Append(del);
        builder.Append(year);
        builder.Append(del);
        builder.Append((int)gender);
        return builder.ToString();
    }
}
