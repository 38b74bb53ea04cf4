/*
 * Holds one timed move of a Transform toward a target local position; the caller runs Update each
 * frame until IsEnd returns true.
 */
using UnityEngine;

internal class MoveContentParam
{
	public Transform content;

	public Vector3 targetPosition;

	public float duration;

	private float timer;

	public MoveContentParam(Transform content, Vector3 targetPosition, float duration)
	{
		this.content = content;
		this.targetPosition = targetPosition;
		this.duration = duration;
	}

	internal bool IsEnd()
	{
		return timer > duration;
	}

	internal void Update()
	{
		timer += Time.deltaTime;
		if (content)
		{
			float progress = Mathf.Clamp(timer / duration, 0f, 1f);
			// Lerps from the current position rather than a saved start, so the move eases in;
			// with duration 0 the clamp gives 1 and the content snaps to the target.
			content.localPosition = Vector3.Lerp(content.localPosition, targetPosition, progress);
		}
	}
}
