// The host's builder of the Game scene's smaller widgets: the tutorial's text box and the results' quest rows.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// First-commit widgets of the in-level UI, on the objects GameScene builds: TextBoxHandler
    /// slides LevelController's tutorial message box (hidden off screen until shown, its confirm
    /// button dismisses it); QuestResultItem is a row of the success screen (the main and the bonus
    /// objectives: name, status, and the XP and coin columns' texts that ResultsScreenHandler fills).
    /// </summary>
    internal static class GameWidgets
    {
        public static void Build(Transform canvas, LevelController controller)
        {
            TextBoxHandler textBox = canvas.gameObject.AddComponent<TextBoxHandler>();
            textBox.textBoxObj = controller.tutorialMessageBox;
            textBox.textBoxText = controller.tutorialMessageBox.GetComponentInChildren<Text>();
            textBox.confirmButton = button("ConfirmButton", controller.tutorialMessageBox.transform, textBox.dismissText);

            ResultsScreenHandler results = controller.resultsScreen;
            string[] rows = { "MainObjectives", "BonusObjectives" };
            for (int i = 0; i < rows.Length; i++)
            {
                QuestResultItem row = ui<QuestResultItem>(rows[i] + "Row", results.successScreen.transform);
                row.baseName = label("Name", row.transform, i == 0 ? "RESULTS_MAIN_OBJECTIVES" : "RESULTS_BONUS_OBJECTIVES");
                row.statusImage = image("Status", row.transform);
                row.xpRewardText = i == 0 ? results.resultCols[1].mainObjectivesText : results.resultCols[1].bonusObjectivesText;
                row.coinRewardText = i == 0 ? results.resultCols[2].mainObjectivesText : results.resultCols[2].bonusObjectivesText;
            }
        }
    }
}
