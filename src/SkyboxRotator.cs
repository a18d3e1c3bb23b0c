using UnityEngine;

/// <summary>
/// Script to rotate skybox using shader property.
/// </summary>
public class SkyboxRotator : MonoBehaviour {
    #region Variables
    bool _rotate;
    public float RotationPerSecond = 1f;
    #endregion Variables

    protected void Update() {
        if (_rotate) {
            // The angle comes from total play time rather than being accumulated, so turning
            // rotation back on jumps ahead. After 90 s at 1 per second it shows 90.
            RenderSettings.skybox.SetFloat("_Rotation", Time.time * RotationPerSecond);
        }
    }

    /// <summary>
    /// Callback to animate the skybox rotation.
    /// </summary>
    public void ToggleSkyboxRotation() {
        _rotate = !_rotate;
    }
}
