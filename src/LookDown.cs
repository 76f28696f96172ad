/*
 * While `UIRoulette.rolling` is set, this forces identity rotation after other updates, in edit
 * mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookDown : MonoBehaviour
{
    void LateUpdate()
    {
        if (UIRoulette.rolling)
            transform.rotation = Quaternion.Euler(Vector3.zero);
    }
}
