// Layout values of the control-panel groups built for a mixer; each is the index of the entry it stands for in the group's list settings.
using UnityEngine;
using UnityEngine.UI;

namespace TalteTix
{
	public enum GroupFitMode
	{
		Horizontal = (int)ContentSizeFitter.FitMode.PreferredSize,
		Vertical = (int)ContentSizeFitter.FitMode.MinSize
	}

	public enum GroupAlignement
	{
		Top = (int)TextAnchor.UpperCenter
	}

	public enum GroupType
	{
		HorizontalWithSubGroups = (int)DataControlPanelGroup.GroupTypes.Horizontal
	}

	public enum DIV_Target
	{
		Mixer = (int)DataControlPanelItem.Divisions.MiddleRight
	}
}
