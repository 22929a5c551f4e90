/*
 * Each frame this compares Screen.orientation with the last orientation it applied. On a change,
 * it sets the transform's scale to the portrait or landscape vector, then calls
 * onOrientationChange. The applied value starts as null, so the first Update always applies a
 * scale and reports.
 */
using System;
using UnityEngine;

namespace CoreKit.Util
{
    /// <summary>
    /// Scales its transform for the screen's orientation and reports each change.
    /// </summary>
    public class ScreenAdaptComponent : MonoBehaviour
    {
        public Vector3 scaleOfLandScape = Vector3.one;
        public Vector3 scaleOfPortrait = Vector3.one;
        public Action<ScreenOrientation> onOrientationChange;

        private ScreenOrientation? _appliedOrientation;

        private void Update()
        {
            var orientation = Screen.orientation;
            if (orientation == _appliedOrientation)
            {
                return;
            }

            _appliedOrientation = orientation;
            // Only the two portrait values use scaleOfPortrait; every other value, AutoRotation
            // included, counts as landscape.
            var portrait = orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown;
            transform.localScale = portrait ? scaleOfPortrait : scaleOfLandScape;
            onOrientationChange?.Invoke(orientation);
        }
    }
}
