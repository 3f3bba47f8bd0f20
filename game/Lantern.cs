/*
 * Sample map object. On start it renames its character, counts frames before each update, and the
 * first time the hero stands next to it (not diagonally) it shows one message, never repeating it.
 */
using System;
using Mellero.Engine;

namespace SGB
{
    // 見本のスクリプト: 灯りを点け、ヒーローが隣に来たら一度だけ話す
    public class Lantern : SgbObject
    {
        int frames;
        bool told;

        public override void Start()
        {
            mapChr.name = "Lantern (lit)";
        }

        public override void BeforeUpdate()
        {
            frames++;
        }

        public override void Update()
        {
            var hero = mapScene.GetHero();
            // A summed cell distance of 1 means side by side: hero (3,5) and lantern (4,5) give 1,
            // while (4,6) gives 2. frames > 0 skips the check until BeforeUpdate has run once.
            if (!told && frames > 0 && Math.Abs(hero.cellX - mapChr.cellX) + Math.Abs(hero.cellZ - mapChr.cellZ) == 1)
            {
                mapScene.messageWindow.PushMessage("The lantern glows as you come near.", 0, MessageWindow.WindowType.MESSAGE);
                told = true;
            }
        }
    }
}
