/*
 * Spins its object about its local Y axis at 180 degrees per second, one full turn every two
 * seconds.
 */
using UnityEngine;

public class WeaponPreviewRotate : MonoBehaviour
{
    private void Update()
    {
        var weaponPreviewModelRotation = transform.localRotation.eulerAngles;
        weaponPreviewModelRotation.y -= Time.deltaTime * 180;
        transform.localRotation = Quaternion.Euler(weaponPreviewModelRotation);
    }
}
