/*
 * Keeps a cursor over ItemAmount items laid out in columns of Row entries, where index =
 * column*Row + row. Vertical moves wrap within the current column, and horizontal moves jump by
 * Row and wrap between the first and last columns. Every change ends in ClampSelected, which keeps
 * the cursor in 0..ItemAmount-1 (or 0 when there are no items).
 */
namespace Mellero.Engine
{
    public class SingleColumnPageSelector
    {
        public int ItemAmount {
            get; private set;
        }
        public int Row {
            get; private set;
        }

        int selected = 0;

        public int Selected {
            get { return selected; }
            set {
                selected = value;
                ClampSelected();
            }
        }

        /// <summary>
        /// Hidden so that every instance gets its item count and row count.
        /// </summary>
        SingleColumnPageSelector() { }

        public SingleColumnPageSelector(int itemAmount, int row) {
            ItemAmount = itemAmount;
            Row = row;

            // The constructor does not clamp; it starts at 0, which is valid for any item count.
            selected = 0;
        }

        public void Initialize(int itemAmount, int row)
        {
            ItemAmount = itemAmount;
            Row = row;

            ClampSelected();
        }

        public bool IsMultiPage()
        {
            if (ItemAmount > Row)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when nothing had to change and false when the cursor was pulled back. With
        /// ItemAmount 0, the first test sets -1 and the second sets 0.
        /// </summary>
        private bool ClampSelected() {
            var clamped = true;
            if (selected >= ItemAmount)
            {
                selected = ItemAmount - 1;
                clamped = false;
            }
            if (selected < 0)
            {
                selected = 0;
                clamped = false;
            }
            return clamped;
        }

        public void MoveUp() {
            if (IsOnTheTop()) {
                // From the top of a column, jump to the bottom of the same column. Example: Row 5,
                // selected 5 gives 9; with only 7 items the clamp brings it to 6.
                selected += Row - 1;
            }
            else {
                selected--;
            }
            ClampSelected();
        }

        public void MoveDown() {
            if (IsOnTheBottom()) {
                // From the bottom, return to the top of the same column. Example: Row 5, selected
                // 9 gives 5.
                selected -= selected % Row;
            }
            else {
                selected++;
            }
            ClampSelected();
        }

        /// <summary>
        /// 前のColumnに移動する
        /// </summary>
        public void MoveLeft() {
            // From the first column, jump to the same row in the last column. Example: 12 items,
            // Row 5, selected 3: the last column starts at 10, plus row 3 is 13, clamped to 11.
            // With 10 items the start is 10, which equals ItemAmount, so it steps back to 5, and
            // 5+3 gives 8.
            if (IsOnTheFirstPage()) {
                var modY = selected % Row;
                selected = ItemAmount - ItemAmount % Row;

                if (selected == ItemAmount) {
                    // 要素数がRowで割り切れる場合
                    selected -= Row;
                }
                selected += modY;
            }
            else {
                selected -= Row;
            }
            ClampSelected();
        }

        /// <summary>
        /// 次のColumnに移動する
        /// </summary>
        public void MoveRight() {
            if (IsOnTheLastPage()) {
                // From the last column, wrap to the same row in the first column.
                selected = Selected % Row;
            }
            else {
                selected += Row;
            }
            ClampSelected();
        }

        /// <summary>
        /// Moves to targetRow within the current column; false means the result was clamped.
        /// </summary>
        public bool Go2TargetRow(int targetRow) {
            int r = Selected % Row;
            selected -= r;
            selected += targetRow;

            return ClampSelected();
        }

        /// <summary>
        /// Like Go2TargetRow, but a target past the last item is refused: the selection stays
        /// unchanged and the method returns false.
        /// </summary>
        public bool Go2TargetRowNotClamp(int targetRow) {
            int r = Selected % Row;
            int select = Selected;
            select -= r;
            select += targetRow;
            if (select > ItemAmount - 1)
            {
                return false;
            }
            selected = select;
            return ClampSelected();
        }

        /// <summary>
        /// Keeps the current row and moves to the given column, clamping past the end.
        /// </summary>
        public bool Go2TargetColumn(int column) {
            int r = selected % Row;
            selected = Row * column;
            selected += r;

            return ClampSelected();
        }

        private bool IsOnTheTop() {
            return selected % Row == 0;
        }

        private bool IsOnTheBottom() {
            // A partial last column also counts the final item as the bottom.
            return selected % Row == Row - 1 || selected == ItemAmount - 1;
        }

        private bool IsOnTheFirstPage() {
            return selected - Row < 0;
        }

        /// <summary>
        /// Decides whether the cursor sits in the last, possibly partial, column. Example: 12
        /// items, Row 5: two items in the last column. Selected 11: 1 item from the cursor to the
        /// end plus row 1 gives 2, so true. Selected 7: 5 plus 2 is 7, so false.
        /// </summary>
        private bool IsOnTheLastPage() {
            var lastColumnItems = ItemAmount % Row;
            if (lastColumnItems == 0) {
                return selected >= ItemAmount - Row;
            }
            else {
                var amountOfBelowCursor = ItemAmount - selected;
                return lastColumnItems == amountOfBelowCursor + selected % Row;
            }
        }
    }
}
