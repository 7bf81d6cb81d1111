/*
 * Keeps the ordered list of control-panel items for one layout and raises LayoutContentChanged
 * after every change to that list. Initialize names the layout, adds two switches and seeds eight
 * default groups, each given a division, a fit mode and, for the two control groups, a vertical
 * arrangement. Items are added as instances or created from a Type through Activator, found by Id
 * or by name, moved one step at a time, and deleted or restored at a saved index. The event always
 * passes null in place of EventArgs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace TalteTix
{
	public class DataControlPanelLayout : DataItem
	{
		/// <summary>
		/// Order matters, because MoveItemUp, MoveItemDown and RestoreItem all work by position.
		/// </summary>
		public List<DataControlPanelItem> Items;

		/// <summary>
		/// Handlers receive null EventArgs and must not dereference it.
		/// </summary>
		public event EventHandler LayoutContentChanged;
		/// <summary>
		/// Only allocates Items. Initialize appends the default groups without clearing, so calling
		/// it on a layout that already has items adds eight more.
		/// </summary>
		public DataControlPanelLayout()
		{
			Items = new List<DataControlPanelItem>();
		}

		public override void Initialize()
		{
			base.Initialize();
			// This overwrites the inherited name value, so it must follow base.Initialize.
			GetSettingName().Value = "DefaultLayout";

			Settings.Add(new DataParameterBoolean("Auto add", "autoAdd", true, true));
			Settings.Add(new DataParameterBoolean("Auto shortcut binding", "autoBinding", true, true));

			// Each group is initialized before its settings are touched, because its parameters
			// exist only after Initialize.
			DataControlPanelGroup group1 = new DataControlPanelGroup();
			group1.Initialize();
			group1.GetSettingName().Value = "Sources Virtual cameras";
			// The four source groups share the MiddleCenter division with PreferredSize fit and
			// the default Grid type.
			group1.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.MiddleCenter;
			group1.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group1);

			DataControlPanelGroup group8 = new DataControlPanelGroup();
			group8.Initialize();
			group8.GetSettingName().Value = "Sources Media players";
			group8.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.MiddleCenter;
			group8.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group8);

			DataControlPanelGroup group7 = new DataControlPanelGroup();
			group7.Initialize();
			group7.GetSettingName().Value = "Sources: Inputs";
			group7.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.MiddleCenter;
			group7.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group7);

			DataControlPanelGroup group5 = new DataControlPanelGroup();
			group5.Initialize();
			group5.GetSettingName().Value = "Sources Mixers";
			group5.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.MiddleCenter;
			group5.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group5);

			DataControlPanelGroup group2 = new DataControlPanelGroup();
			group2.Initialize();
			group2.GetSettingName().Value = "Controls Media players";
			// Vertical makes GetPrefabName return "ControlPanelGroupVertical". Alignment and fit
			// mode are then fixed and hidden from the editor.
			group2.GetSettingGroupType().Value = (int)DataControlPanelGroup.GroupTypes.Vertical;
			group2.GetSettingAlignement().Value = (int)TextAnchor.UpperCenter;
			group2.GetSettingAlignement().ShowOnEditor = false;
			group2.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.MiddleLeft;
			group2.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.MinSize;
			group2.GetSettingFitMode().ShowOnEditor = false;
			Items.Add(group2);

			DataControlPanelGroup group4 = new DataControlPanelGroup();
			group4.Initialize();
			group4.GetSettingName().Value = "Controls Animations";
			group4.GetSettingGroupType().Value = (int)DataControlPanelGroup.GroupTypes.Vertical;
			group4.GetSettingAlignement().Value = (int)TextAnchor.UpperCenter;
			group4.GetSettingAlignement().ShowOnEditor = false;
			group4.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.BottomLeft;
			group4.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.MinSize;
			group4.GetSettingFitMode().ShowOnEditor = false;
			Items.Add(group4);

			DataControlPanelGroup group6 = new DataControlPanelGroup();
			group6.Initialize();
			group6.GetSettingName().Value = "Triggers Animations";
			group6.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.BottomCenter;
			group6.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group6);

			DataControlPanelGroup group11 = new DataControlPanelGroup();
			group11.Initialize();
			group11.GetSettingName().Value = "Triggers Media players";
			group11.GetSettingDivIndex().Value = (int)DataControlPanelItem.Divisions.TopCenter;
			group11.GetSettingFitMode().Value = (int)ContentSizeFitter.FitMode.PreferredSize;
			Items.Add(group11);
		}

		/// <summary>
		/// Does not call Initialize, so the caller must pass an initialized item. There is no
		/// duplicate check, so the same item can be added twice.
		/// </summary>
		public void AddItem(DataControlPanelItem item)
		{
			Items.Add(item);
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// itemType needs a public parameterless constructor and must not be abstract, or
		/// CreateInstance throws. If the type is not a DataControlPanelItem, the as cast gives null
		/// and Initialize throws. Example: typeof(DataControlPanelMixer) yields an initialized
		/// mixer appended at the end.
		/// </summary>
		public DataControlPanelItem AddItem(Type itemType)
		{
			DataControlPanelItem item = Activator.CreateInstance(itemType) as DataControlPanelItem;
			item.Initialize();
			Items.Add(item);
			LayoutContentChanged?.Invoke(this, null);
			return item;
		}
		
		/// <summary>
		/// sourceId is set after Initialize, because that parameter is created there.
		/// </summary>
		public DataControlPanelItem AddItem(Type itemType, System.Guid sourceId)
		{
			DataControlPanelItem item = Activator.CreateInstance(itemType) as DataControlPanelItem;
			item.Initialize();
			(item.GetSetting("sourceId") as DataParameterGuid).Value = sourceId;
			Items.Add(item);
			LayoutContentChanged?.Invoke(this, null);
			return item;
		}

		/// <summary>
		/// Returns the first match, or null when no item has this Id.
		/// </summary>
		public DataControlPanelItem GetItem(System.Guid itemId)
		{
			return Items.Find(dataControlPanelItem => dataControlPanelItem.Id == itemId);
		}
		/// <summary>
		/// Returns the first item with this name. Names are not required to be unique.
		/// </summary>
		public DataControlPanelItem GetItem(string itemName)
		{
			return Items.Find(dataControlPanelItem => dataControlPanelItem.GetName() == itemName);
		}

		/// <summary>
		/// Exact type comparison, so subclasses of DataControlPanelGroup are not returned. The cast
		/// cannot fail after the type check.
		/// </summary>
		public List<DataControlPanelItem> GetGroups()
		{
			return Items.FindAll(dataControlPanelItem => dataControlPanelItem.GetType() == typeof(DataControlPanelGroup) && !(dataControlPanelItem as DataControlPanelGroup).PrivateGroup);
		}

		/// <summary>
		/// Returns -1 when the Id is absent. Take this index before deleting an item if it is to be
		/// restored to the same spot.
		/// </summary>
		public int GetItemIndex(System.Guid dataItemId)
		{
			return Items.FindIndex(dataControlPanelItem => dataControlPanelItem.Id == dataItemId);
		}

		/// <summary>
		/// Same effect as DeleteItems. Neither calls Close on any item's ControlPanelItem.
		/// </summary>
		public void ClearLayout()
		{
			Items.Clear();
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// The view is closed before the item leaves the list. For an unknown Id, Remove(null)
		/// removes nothing, but the event is still raised.
		/// </summary>
		public void DeleteItem(System.Guid itemId)
		{
			DataControlPanelItem dataControlPanelItem = GetItem(itemId);
			if (dataControlPanelItem != null && dataControlPanelItem.ControlPanelItem != null)
			{
				dataControlPanelItem.ControlPanelItem.Close();
			}
			Items.Remove(dataControlPanelItem);
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Undoes a deletion. Example: an item deleted from index 2 and restored with 2 returns to
		/// the same place. The default -1 appends instead, and an index greater than Count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void RestoreItem(DataControlPanelItem item, int itemIndex = -1)
		{
			if (itemIndex > -1)
			{
				Items.Insert(itemIndex, item);
			}
			else
			{
				Items.Add(item);
			}
			LayoutContentChanged?.Invoke(this, null);
		}

		public void DeleteItems()
		{
			Items.Clear();
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Example: with items A, B, C, moving C (index 2) up removes it and inserts it at 1,
		/// giving A, C, B. An index of 0, or -1 when not found, leaves the list unchanged, though
		/// the event still fires.
		/// </summary>
		public void MoveItemUp(System.Guid dataControlPanelItemId)
		{
			int itemIndex = (Items.FindIndex(dataControlPanelItem => dataControlPanelItem.Id == dataControlPanelItemId));
			if (itemIndex > 0)
			{
				DataControlPanelItem dataControlPanelItem = Items[(itemIndex)];
				Items.RemoveAt(itemIndex);
				Items.Insert(itemIndex - 1, dataControlPanelItem);
			}
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Mirrors MoveItemUp: the last item, or an Id that is not found, leaves the list
		/// unchanged, and the event still fires.
		/// </summary>
		public void MoveItemDown(System.Guid dataControlPanelItemId)
		{
			int itemIndex = (Items.FindIndex(dataControlPanelItem => dataControlPanelItem.Id == dataControlPanelItemId));
			if (itemIndex > -1 && itemIndex < Items.Count - 1)
			{
				DataControlPanelItem dataControlPanelItem = Items[(itemIndex)];
				Items.RemoveAt(itemIndex);
				Items.Insert(itemIndex + 1, dataControlPanelItem);
			}
			LayoutContentChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Public so outside code can raise the event after editing an item's settings in place, a
		/// change the list methods do not see.
		/// </summary>
		public void OnLayoutContentChanged()
		{
			LayoutContentChanged?.Invoke(this, null);
		}

		public bool GetAutoAdd()
		{
			return (Settings.Find(setting => setting.Name == "autoAdd") as DataParameterBoolean).Value;
		}

		public DataParameterBoolean GetSettingAutoAdd()
		{
			return Settings.Find(setting => setting.Name == "autoAdd") as DataParameterBoolean;
		}

		public bool GetAutoBinding()
		{
			return (Settings.Find(setting => setting.Name == "autoBinding") as DataParameterBoolean).Value;
		}

		public DataParameterBoolean GetSettingAutoBinding()
		{
			return Settings.Find(setting => setting.Name == "autoBinding") as DataParameterBoolean;
		}
	}
}
