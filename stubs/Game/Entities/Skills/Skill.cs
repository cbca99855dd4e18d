/*
 * Stand-in for the game's skill: a mastery skill whose passives each concrete skill generates when
 * it is made.
 */
namespace LootClicker.Entities.Skills
{
    public abstract class Skill : MasterySkill
    {
        public Passive[] Passives { get; protected set; }

        protected Skill() => GeneratePassives();

        public abstract void GeneratePassives();
    }
}
