using System;
using System.Collections.Generic;

namespace Mellero.Common.Rom
{
    public class GameSettings : RomItem
    {
        public Guid startMap;
        public int startX;
        public int startZ;
        public List<Guid> party = new List<Guid>();
        public Glossary glossary = new Glossary();
    }

    public class Glossary
    {
        public string newGame = "New Game";
    }
}
