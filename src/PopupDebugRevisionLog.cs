/*
 * Sets the description to a "Current Version" line with the value of BuildNumber.GetSVNRevision,
 * then the "revision_log" text resource; without that resource the text is left unchanged.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PopupDebugRevisionLog : PopupCombination
{
    public override void Start()
    {
        strTitle = "Revision Log";
        base.Start();

        TextAsset logFile = Resources.Load<TextAsset>("revision_log");
        if(logFile != null)
        {
            byte[] cs = Encoding.UTF8.GetBytes( logFile.text );
            TextDesc.text = "Current Version : " + BuildNumber.GetSVNRevision() + "\n" +  Encoding.UTF8.GetString(cs);
        }
    }
}
