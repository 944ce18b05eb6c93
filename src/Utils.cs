/*
 * Provides static helpers for finding a GameObject's mesh and for a decaying sine wave. While the
 * game is playing, GetMesh returns the MeshFilter's per-object mesh; in edit mode it hands off to
 * GetSharedMesh. Both fall back to the SkinnedMeshRenderer's shared mesh, and return null when
 * neither component is present.
 */
using UnityEngine;

public class Utils
{
	public static Mesh GetMesh(GameObject go)
	{
		if (!Application.isPlaying)
		{
			return Utils.GetSharedMesh(go);
		}
		MeshFilter component = (MeshFilter) go.GetComponent(typeof(MeshFilter));
		if (component != null)
		{
			return component.mesh;
		}
		SkinnedMeshRenderer smr = (SkinnedMeshRenderer) go.GetComponent(typeof(SkinnedMeshRenderer));
		if (smr != null)
		{
			return smr.sharedMesh;
		}
		return null;
	}

	/// <summary>
	///   <para>Same as mesh but always returns the same instance in all cases.</para>
	/// </summary>
	public static Mesh GetSharedMesh(GameObject go)
	{
		MeshFilter component = (MeshFilter) go.GetComponent(typeof(MeshFilter));
		if (component != null)
		{
			return component.sharedMesh;
		}
		SkinnedMeshRenderer smr = (SkinnedMeshRenderer) go.GetComponent(typeof(SkinnedMeshRenderer));
		if (smr != null)
		{
			return smr.sharedMesh;
		}
		return null;
	}
	
	public static float WaveFunc(float radius, float t, float amp, float waveLen, float phase, float decay)
    {
        // A zero wavelength is replaced by a tiny value so that radius / waveLen never divides by
        // zero.
        if (waveLen == 0f)
        {
            waveLen = 1e-07f;
        }
        // For example, radius 0.25, waveLen 1 and phase 0 give an angle of π/2, so the result is
        // amp * exp(-decay * 0.25).
        float angle = 2f * Mathf.PI * ((radius / waveLen) + phase);
        return ((amp * Mathf.Sin(angle)) * Mathf.Exp(-decay * Mathf.Abs(radius)));
    }
}
