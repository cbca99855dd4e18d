/*
 * Stand-in for the game's mastery panel: the skill info line shows the mastery level against the
 * cap of 30.
 */
using LootClicker.Entities.Skills;

namespace LootClicker.Services
{
    public class MasteryPassivePanelController
    {
        public string SkillInfoText { get; private set; }

        public void UpdateSkillInfoPanel(MasterySkill skill)
            => SkillInfoText = "Mastery " + skill.BaseMasteryLevel + " / " + 30;
    }
}
