/*
 * Tracks focus across a list of Selectables, with at most one group focused at a time through the
 * static focusedList. Focusing picks a starting index that skips inactive or non-interactable
 * buttons, selects it, and fires the gain and change events. Losing focus, whether direct, by
 * another group taking over, or on disable, clears the static. firstFrame blocks
 * ClickSelectedButtonIfReady on the frame focus was gained, until Update clears it. BuildGridMap
 * separately computes, for each active button, the nearest active button in each of four screen
 * directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeastBreaker.UI
{
	public class SelectionGroup : MonoBehaviour
	{
		
		#region Additional Classes

		public enum Axis
		{
			Horizontal, Vertical, Grid
		}
		

		public class NavigationMap
		{
			/// <summary>
			/// The best candidate found so far in one direction. An index of -1 means no neighbour.
			/// </summary>
			public class DirData
			{
				public int index = -1;
				public float dist = float.MaxValue;
				public float delta = float.MaxValue;


				public void Clear ()
				{
					index = -1;
					dist = float.MaxValue;
					delta = float.MaxValue;
				}

				/// <summary>
				/// A smaller off-axis delta wins. On a near-equal delta, the smaller distance wins.
				/// For example, against a stored delta 5 and dist 20, a candidate with delta 5 and
				/// dist 10 is closer, and so is one with delta 3 and dist 100.
				/// </summary>
				public bool IsCloser (float dist, float delta)
				{
					if (delta < this.delta) return true;
					if (!Mathf.Approximately(delta, this.delta)) return false;
					if (dist < this.dist) return true;
					return false;
				}
			}
			
			
			public int index;
			
			public DirData left = new DirData();
			public DirData right = new DirData();
			public DirData up = new DirData();
			public DirData down = new DirData();
		}


		#endregion
		
		
		#region Statics

		public static SelectionGroup focusedList { get; private set; }
		public static bool isAnythingFocused => focusedList != null;

		#endregion


		public bool isUnsafe { get; set; }
		
		 
		public List<Selectable> buttons = new List<Selectable>();

		[Header ("Behavior")]
		[Tooltip ("Automatically use the Select action to click buttons")]
		public bool autoClick = true;
		public bool canManuallyLoseFocus = true;
		public bool loseFocusOnConfirm = true;
		public bool wrapSelection = true;
		
		
		// ----- Family Runtime Stats -----

		public bool isFocused { get; private set; }
		public int selectedIndex { get; private set; }
		/// <summary>
		/// This is null whenever the group is not focused.
		/// </summary>
		public Selectable selectedButton => isFocused ? this.buttons[selectedIndex] : null;

		public bool hasButtons => this.buttons.Count > 0;



		public Action onGainFocus;
		public Action onLoseFocus;
		public Action onChangeFocus;

		public Axis axis;
		public bool resetIndexOnFocus;


		#region Runtime Data



		public bool firstFrame { get; private set; }

		#endregion


		#region Methods

		/// <summary>
		/// A selectIndex of -1 keeps the stored index; focusing while another group holds focus
		/// logs an error but still takes focus over, and that group loses its focus.
		/// </summary>
		public void Focus (int selectIndex = -1, bool fireEvent = true)
		{
			if (!isFocused && focusedList != null)
			{
				Debug.LogError($"ButtonList: Trying to focus on {name}, but {focusedList} is already selected", focusedList);
			}
			
			if (buttons.Count == 0)
			{
				Debug.LogError($"ButtonList has no valid options!", this);
				return;
			}


			if (!isFocused)
			{
				LoseFocusAll();
				isFocused = true;
				focusedList = this;
				
				if (fireEvent) onGainFocus?.Invoke();

				// The index is decremented and then stepped forward by one, so the stored index is
				// checked first and moved ahead only if that button is inactive or not
				// interactable. A stored 0 becomes -1, then 0.
				if (resetIndexOnFocus) selectedIndex = 0;

				selectedIndex--;
				selectedIndex = GetNextButtonIndex(1);

				// GetNextButtonIndex returns the current index when no button is usable. Here that
				// can be -1, which is then clamped to 0 below.
				if (selectedIndex < 0)
				{
					Debug.LogError($"ButtonList has no valid options!", this);
				}

				// Set so that a click in the same frame as gaining focus is ignored by
				// ClickSelectedButtonIfReady.
				firstFrame = true;

				// An explicit selectIndex overrides the computed index, without the active or
				// interactable check. Forcing makes Select run even when the index is unchanged.
				SelectButton (Mathf.Clamp(selectIndex != -1 ? selectIndex : selectedIndex, 0, buttons.Count - 1), true, fireEvent);
			}
			else
			{
				if (selectIndex != -1)
				{
					// Clamped to the list, as on first focus.
					selectIndex = Mathf.Clamp(selectIndex, 0, buttons.Count - 1);
					SelectButton(selectIndex, false, fireEvent);
				}
			}
		}


		public void Focus (Button onButton)
		{
			// IndexOf gives -1 for a button not in the list, which Focus treats as keeping the
			// stored index.
			Focus (buttons.IndexOf(onButton));
		}




		public void LoseFocus (bool fireEvent = true)
		{
			if (!isFocused) return;
			 
			isFocused = false;
			focusedList = null;
			
			if (fireEvent) onLoseFocus?.Invoke();
		}


		public static void LoseFocusAll ()
		{
			if (focusedList != null) focusedList.LoseFocus();
		}




		private void OnDisable ()
		{
			// A disabled group gives up the static focus, so no other group is blocked by it.
			LoseFocus();
		}





		private void Update ()
		{
			if (!isFocused) return;

			// Update only clears firstFrame, one frame after focus was gained.
			if (firstFrame)
			{
				firstFrame = false;
				return;
			}
		}
		

		public void ClickSelectedButtonIfReady ()
		{
			if (!firstFrame) ClickSelectedButton();
		}


		public void ClickSelectedButton ()
		{
			// Only Button components are clicked, and other Selectables are ignored. Focus is
			// dropped before onClick, so a handler can focus another group without the error in
			// Focus.
			if (selectedButton is Button button)
			{
				if (loseFocusOnConfirm) LoseFocus ();

				button.onClick?.Invoke();
			}
		}


		private int GetNextButtonIndex (int dir)
		{
			if (dir == 0)
			{
				Debug.LogError($"ButtonList: Next Button Index Direction cannot be Zero", this);
			}
			
			// With 4 buttons, selectedIndex 3 and dir 1, the index 4 wraps to 0. When
			// wrapSelection is off, 3 is returned unchanged.
			var index = selectedIndex + dir;
			if (index < 0)
			{
				if(wrapSelection == false) return selectedIndex;
				index = buttons.Count - 1;
			}
			else if (index >= buttons.Count)
			{
				if(wrapSelection == false) return selectedIndex;
				index = 0;
			}
			
			// Wrapping during the skip goes on checking from the far end; a full round without an
			// active, interactable button keeps the current index.
			var start = index;
			while (!buttons [index].gameObject.activeInHierarchy || !buttons[index].interactable)
			{
				index += dir;
				if(dir < 0 && index < 0)
				{
					if(wrapSelection == false) return selectedIndex;
					index = buttons.Count - 1;
				}
				if(dir > 0 && index >= buttons.Count)
				{
					if(wrapSelection == false) return selectedIndex;
					index = 0;
				}
				if(index == start) return selectedIndex;
			}
			
			return index;
		}
		
		
		private void SelectButton (int index, bool forceSelection = false, bool fireEvent = true)
		{
			// Reselecting the same index is skipped unless forced, so onChangeFocus does not fire
			// for it.
			if (index == selectedIndex && !forceSelection) return;
			
			selectedIndex = index;
			buttons [selectedIndex].Select ();
			if (fireEvent) onChangeFocus?.Invoke();
		}


		public void ReplaceFullList (List<Selectable> newList)
		{
			// The list is stored as given, not copied. An empty list drops focus, and otherwise
			// the index is clamped: a selectedIndex of 5 with 3 new buttons becomes 2.
			buttons = newList;


			if (isFocused)
			{
				if (this.buttons.Count == 0)
				{
					LoseFocus ();
					return;
				}
				
				
				this.selectedIndex = Mathf.Clamp (selectedIndex, 0, buttons.Count - 1);
				SelectButton(selectedIndex, true);
			}
		}


		#endregion




		#region Grid Support

		/// <summary>
		/// Each entry's index matches its position in buttons. Inactive buttons keep empty entries,
		/// with -1 in all four directions.
		/// </summary>
		public List<NavigationMap> gridMap = new List<NavigationMap> ();



		public void BuildGridMap ()
		{
			// A new list is built on each call, so the map follows the current positions and
			// active states of the buttons.
			gridMap = new List<NavigationMap> ();

			for (var i = 0; i < buttons.Count; i++)
			{
				var map = new NavigationMap();
				map.index = i;
				
				gridMap.Add(map);
			}

			for (var i = 0; i < buttons.Count; i++)
			{
				if (!buttons[i].gameObject.activeInHierarchy)
				{
					continue;
				}
				
				var buttonTarget = gridMap[i];
				
				// World positions are cast to Vector2, so only x and y count.
				var bPos = (Vector2) buttons[i].transform.position;
				for (var j = 0; j < buttons.Count; j++)
				{
					if (i == j || !buttons[j].gameObject.activeInHierarchy) continue;
					
					var oPos = (Vector2) buttons[j].transform.position;
					
					var dx = oPos.x - bPos.x;
					var dXAbs = Mathf.Abs (dx);
					
					var dy = oPos.y - bPos.y;
					var dyAbs = Mathf.Abs (dy);

					// Overlapping buttons log an error but are still compared. With both
					// differences zero, the strict comparisons below add no neighbour.
					if (dXAbs == 0 && dyAbs == 0)
					{
						Debug.LogError("Trying to build grid with overlapping buttons: " + buttons[i].name + " / " + buttons[j].name);
					}
					
					
					// ----- Right/Left -----
					if (oPos.x > bPos.x && buttonTarget.right.IsCloser (dx, dyAbs))
					{
						buttonTarget.right.dist = dx;
						buttonTarget.right.delta = dyAbs;
						buttonTarget.right.index = j;
					}
					
					else if (oPos.x < bPos.x && buttonTarget.left.IsCloser (-dx, dyAbs))
					{
						buttonTarget.left.dist = -dx;
						buttonTarget.left.delta = dyAbs;
						buttonTarget.left.index = j;
					}

					// ----- Up/Down -----
					if (oPos.y > bPos.y && buttonTarget.up.IsCloser (dy, dXAbs))
					{
						buttonTarget.up.dist = dy;
						buttonTarget.up.delta = dXAbs;
						buttonTarget.up.index = j;
					}

					else if (oPos.y < bPos.y && buttonTarget.down.IsCloser (-dy, dXAbs))
					{
						buttonTarget.down.dist = -dy;
						buttonTarget.down.delta = dXAbs;
						buttonTarget.down.index = j;
					}
				}
			}
		}
		
		#endregion
	}
}
