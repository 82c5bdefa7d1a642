/*
 * Extension method that sets a ConfigLabel's text both through SetText and directly on its label
 * component.
 */
using Configgy;
using UnityEngine;
using TMPro;

namespace Follower
{
    public static class FixConfiggyLabel
    {
        public static void SetLabelText(this ConfigLabel label, string text)
        {
            // Skips both writes when GetLabel returns no label.
            if (!label.GetLabel()) return;

            label.SetText(text);
            label.GetLabel().text = text;
        }
    }
}
