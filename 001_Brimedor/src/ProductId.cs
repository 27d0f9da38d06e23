/*
 * Per-platform product ids that Unity serializes through the private SerializeField fields. Value
 * reads only the google entry but writes the same string into all five. IsNullOrEmpty therefore
 * reflects the google id alone: editor set to "a" with google empty still reports empty.
 */
using System;
using UnityEngine;

[Serializable]
public class ProductId
{
    [SerializeField]
    private string editor;
    [SerializeField]
    private string ios;
    [SerializeField]
    private string google;
    [SerializeField]
    private string windowsStore;
    [SerializeField]
    private string windowsPhone;

    public string Value
    {
        get
        {
            return google;
        }
        set
        {
            editor = value;
            ios = value;
            google = value;
            windowsStore = value;
            windowsPhone = value;
        }
    }
    public override string ToString()
    {
        return "Editor: " + editor +
               "\r\nIOS: " + ios +
               "\r\nWP8: " + windowsPhone +
               "\r\nWin8: " + windowsStore +
               "\r\nGoogle: " + google +
               "\r\n";
    }

    public bool IsNullOrEmpty
    {
        get { return string.IsNullOrEmpty(Value); }
    }
}
