/*
 * Keeps one panel of MenuPanels shown at a time. Start shows InitialMenuPanel without animation
 * and registers it as the root window. ChangeActivePanel always re-registers the root; only when
 * the panel changes does it hide every other panel, reset the top bar's upgraded XP and animate
 * the new panel in.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuPanelsManager : MonoBehaviour
{
	public List<MenuPanel> MenuPanels;
	public MenuPanel InitialMenuPanel;
	public MenuPanel currentActivePanel {get; private set;}
	
	public void Start()
	{
		currentActivePanel = InitialMenuPanel;
		currentActivePanel.ShowWithoutAnimation();
		GameData.Instance.setRootWindowOnStack(currentActivePanel.gameObject);
	}

	public void ChangeActivePanel(MenuPanel activePanel)
	{
		GameData.Instance.setRootWindowOnStack(activePanel.gameObject);

		if(currentActivePanel != activePanel)
		{
			for (int i = 0; i < MenuPanels.Count; i++) 
			{
				if(MenuPanels[i] != activePanel)MenuPanels[i].Hide();
			}

			GameData.Instance.setTopBarUpgradedXp(0);
			activePanel.Show();
			currentActivePanel = activePanel;
		}

	}
}
