/*
 * Parses one text line of input bindings into BindProperty objects. The first field gives the
 * actions, and every later field becomes its own binding with those actions. Any bad name, input
 * or threshold makes the whole line return null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mellero.Engine
{
    // 1行の書式: "<Actions名>[|<Actions名>...] <入力> [<入力> ...]"
    // 入力は Keys のキー名か InputIds 名、"+" でつないだものは同時押し、InputIds には ":<しきい値>" を付けられる
    public class BindPropertyGenerator
    {
        const float DEFAULT_THRESHOLD = 0.5f;

        public List<BindProperty> Generate(string line)
        {
            // A line needs an action field and at least one input field.
            var fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length < 2)
                return null;

            var action = BindProperty.Actions.NONE;
            foreach (var name in fields[0].Split('|'))
            {
                BindProperty.Actions a;
                // Action names are case-sensitive, NONE is refused, and the named flags are OR-ed
                // together.
                if (!Enum.TryParse(name, false, out a) || a == BindProperty.Actions.NONE)
                    return null;
                action |= a;
            }

            var result = new List<BindProperty>();
            for (int i = 1; i < fields.Length; i++)
            {
                var inputs = new List<Tuple<int, BindProperty.InputIds, float>>();
                foreach (var input in fields[i].Split('+'))
                {
                    var tuple = ParseInput(input);
                    if (tuple == null)
                        return null;
                    inputs.Add(tuple);
                }
                // For example, "DECIDE|MENU Enter Space+Z" gives two bindings with both actions:
                // one for Enter alone and one for Space and Z together.
                result.Add(new BindProperty(inputs, action));
            }
            return result;
        }

        Tuple<int, BindProperty.InputIds, float> ParseInput(string input)
        {
            var parts = input.Split(':');
            BindProperty.InputIds id;
            // InputIds names are tried first, case-sensitive, refusing NONE and AMOUNT. They yield
            // -1 as the key code and a threshold of 0.5, or the single ":value" given, read with
            // the invariant culture.
            if (Enum.TryParse(parts[0], false, out id) && id != BindProperty.InputIds.NONE && id != BindProperty.InputIds.AMOUNT)
            {
                float threshold = DEFAULT_THRESHOLD;
                if (parts.Length > 2 || (parts.Length == 2 && !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out threshold)))
                    return null;
                return Tuple.Create(-1, id, threshold);
            }
            Keys key;
            // Otherwise the text must be a Keys name, read case-insensitively, with no ":" part.
            // The key code goes in the first item and the threshold is 0.
            if (parts.Length == 1 && Enum.TryParse(parts[0], true, out key) && key != Keys.None)
                return Tuple.Create((int)key, BindProperty.InputIds.NONE, 0f);
            return null;
        }
    }
}
