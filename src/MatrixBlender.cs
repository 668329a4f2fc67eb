/*
 * Animates a camera's projection matrix from whatever it holds now to a target over a duration,
 * measured in real time. BlendToMatrix stops any running blend and starts a coroutine. Each frame,
 * that coroutine writes an element-wise blend of the start and target matrices, then sets the
 * target exactly at the end.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour
{
    /// <summary>
    /// Blends all 16 elements on their own. When smooth is true, SmoothStep eases each one;
    /// otherwise the blend is linear. Both clamp time to 0..1.
    /// </summary>
    public static Matrix4x4 MatrixLerp(Matrix4x4 src, Matrix4x4 dest, float time, float duration, bool smooth)
    {
        Matrix4x4 result = new Matrix4x4();

        for (int i = 0; i < 16; i++)
        {
            if (smooth)
                result[i] = Mathf.SmoothStep(src[i], dest[i], time);
            else result[i] = Mathf.Lerp(src[i], dest[i], time);
        }
        return result;
    }

    IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration, bool smooth)
    {
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < duration)
        {
            // The fraction is elapsed time over duration, so 0.5 s into a 2 s blend passes 0.25.
            GetComponent<Camera>().projectionMatrix = MatrixLerp(src, dest, (Time.realtimeSinceStartup - startTime) / duration, duration, smooth);
            yield return 1;
        }
        // Frames inside the loop stay below 1, so this lands exactly on the target; a duration of
        // zero or less skips straight here.
        GetComponent<Camera>().projectionMatrix = dest;
    }

    public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
    {
        StopAllCoroutines();
        return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration, false));
    }

    public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration, bool smooth)
    {
        StopAllCoroutines();
        return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration, smooth));
    }
}
