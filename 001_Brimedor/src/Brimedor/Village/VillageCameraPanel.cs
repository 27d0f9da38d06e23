using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Brimedor.Village
{
	/// <summary>
	/// Scrolls the village map so the newly selected entity comes to the middle of the view, then
	/// tells EntityScrolledTo.
	/// </summary>
	public class VillageCameraPanel : Singleton<VillageCameraPanel>
	{
		[SerializeField]
		private ScrollRect scroll;

		[SerializeField]
		private float scrollTime = 0.5f;

		[SerializeField]
		private AnimationCurve scrollTween;

		/// <summary>
		/// Called with the entity once the view has reached it.
		/// </summary>
		public Action<VillageEntity> EntityScrolledTo { get; set; }

		[UsedImplicitly]
		public IEnumerator Start()
		{
			// The entity panel is a service, ready once the game progress has loaded.
			while (!VillageEntityPanel.HasInstance() || !VillageEntityPanel.Instance.Initialized)
			{
				yield return null;
			}
			VillageEntityPanel.Instance.AddSelectionChanged(OnSelectionChanged);
		}

		private void OnSelectionChanged(VillageEntity previous, VillageEntity selected)
		{
			if (selected == null)
			{
				return;
			}
			StopAllCoroutines();
			StartCoroutine(ScrollTo(selected));
		}

		/// <summary>
		/// Only the horizontal position moves, kept within the map.
		/// </summary>
		private IEnumerator ScrollTo(VillageEntity entity)
		{
			RectTransform content = scroll.content;
			float x = content.InverseTransformPoint(entity.Transform.position).x;
			float range = Mathf.Max(0f, content.rect.width - scroll.viewport.rect.width) * 0.5f;
			var target = new Vector2(Mathf.Clamp(-x, -range, range), content.anchoredPosition.y);

			var from = content.anchoredPosition;
			for (float time = 0f; time < scrollTime; time += Time.deltaTime)
			{
				content.anchoredPosition = Vector2.Lerp(from, target, scrollTween.Evaluate(time / scrollTime));
				yield return null;
			}
			content.anchoredPosition = target;

			if (EntityScrolledTo != null)
			{
				EntityScrolledTo(entity);
			}
		}
	}
}
