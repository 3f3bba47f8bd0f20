/*
 * Adds default battle wording to the glossary; the {0} in each text is a composite format slot.
 */
namespace Mellero.Common.Rom
{
    public partial class GameSettings
    {
        public partial class Glossary
        {
            public string battle_attack = "Attack";
            public string battle_escape = "Escape";
            public string battle_start = "{0} appears!";
            public string battle_attack_message = "{0} attacks!";
            public string battle_win = "{0} is defeated!";
        }
    }
}
