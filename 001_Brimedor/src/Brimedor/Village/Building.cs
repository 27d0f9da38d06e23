/*
 * Shows a village building's visual state. UpdateBuilding activates the level model and gizmo for
 * a level, and UpdateResourceStorage shows the storage props for a fill percentage.
 * BuildingResourceAmount groups the objects that are toggled together for one percentage
 * threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brimedor.Village
{
	[Serializable]
	public class BuildingResourceAmount
	{
		[SerializeField] private List<GameObject> objects;
		[SerializeField] private float percentage; 

		public List<GameObject> Objects
		{
			get { return objects; }
		}

		public float Percentage
		{
			get { return percentage;}
		}

		public void SetActive(bool active)
		{
			for (int i = 0; i < Objects.Count; ++i)
			{
				var obj = Objects[i];
				if (obj != null)
				{
					obj.SetActive(active);
				}
				else
				{
					Log.ErrorNullRef("GUI", "Missing object " + i + " in array (percentage: " + percentage + ")");
				}
			}
		}
	}
	
	public class Building : BehaviourExt
	{
		[SerializeField] private Transform[] resources;
		[SerializeField] private List<GameObject> levels;
		[SerializeField] private List<RectTransform> gizmoSizes;
		[SerializeField] private List<BuildingResourceAmount> storageAmounts;

		public List<GameObject> Levels
		{
			get { return levels; }
		}

		public RectTransform CurrentGizmoSize { get; private set; }

		public List<RectTransform> GizmoSizes
		{
			get { return gizmoSizes; }
			set { gizmoSizes = value; }
		}

		public void UpdateBuilding(int level)
		{
			// Levels past the last model are clamped to it, while a negative level leaves every
			// model hidden.
			if (level > levels.Count - 1)
			{
				level = Levels.Count - 1;
			}
			
			for (int i = 0; i < levels.Count; ++i)
			{
				var levelObj = levels[i];
				if (levelObj == null)
				{
					Log.ErrorNullRef("Building", "BuildingLevel at index: " + i);
					continue;
				}
				levelObj.SetActive(level == i);
			}


			// Steps through the gizmos, hiding the previous one and showing the next, and stops at
			// index level. For level 1, gizmo 0 is shown then hidden and gizmo 1 stays active; a
			// level beyond the list leaves the last gizmo active.
			for (int i = 0; i < GizmoSizes.Count; ++i)
			{
				if (CurrentGizmoSize != null)
				{
					CurrentGizmoSize.gameObject.SetActive(false);
				}

				CurrentGizmoSize = GizmoSizes[i];
				if (CurrentGizmoSize != null)
				{
					CurrentGizmoSize.gameObject.SetActive(true);
				}
				else
				{
					Log.ErrorNullRef("Building", "GizmoSize at building level " + i);
				}

				if (i == level)
				{
					break;
				}
			}
		}

		public void UpdateResourceStorage(float percentage)
		{
			BuildingResourceAmount currentAmount = null;

			for (int i = 0; i < resources.Length; ++i)
			{
				Transform r = resources[i];
				r.gameObject.SetActive(false);
			}

			// Picks the group just before the first threshold above the percentage. With
			// thresholds 0, 0.5 and 1, a percentage of 0.7 shows the 0.5 group, and if the first
			// threshold is already higher nothing is shown.
			for (int i = 0; i < storageAmounts.Count; ++i)
			{
				BuildingResourceAmount amount = storageAmounts[i];
				if (amount.Percentage > percentage)
				{
					break;
				}
				
				currentAmount = amount;
			}

			if (currentAmount != null)
			{
				currentAmount.SetActive(true);
			}
		}
	}
}
