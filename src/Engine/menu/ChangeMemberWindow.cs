/*
 * Coordinates two list windows for swapping party members. The party list is active first; a pick
 * there is remembered in its SelectingIndex and control moves to the reserve list. A pick in the
 * reserve list performs the swap and hands control back to the party list. Both windows are
 * updated and drawn together, but keys are read only while the party window reports SHOW_WINDOW.
 * Result becomes -2 when the player cancels from the party list, and Show resets it to -1.
 */
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// パーティと控えのメンバーを入れ替える (パーティから一人、控えから一人を選ぶ)
    /// </summary>
    internal class ChangeMemberWindow
    {
        private PartyMemberWindow partyWindow = new PartyMemberWindow();
        private OtherMemberWindow otherWindow = new OtherMemberWindow();
        private CommonWindow.ParamSet p;

        internal int Result { get; private set; } = -1;

        internal CommonWindow.WindowState WindowState
        {
            get { return partyWindow.windowState; }
        }

        internal void Initialize(CommonWindow.ParamSet res, Catalog catalog, MenuSettings settings)
        {
            p = res;
            // The first two entries of the menu settings give the position and size of the party
            // window and the reserve window, in that order.
            var partyDef = settings.items[0];
            var otherDef = settings.items[1];
            partyWindow.Initialize(res, (int)partyDef.pos.X, (int)partyDef.pos.Y, (int)partyDef.size.X, (int)partyDef.size.Y);
            otherWindow.Initialize(res, (int)otherDef.pos.X, (int)otherDef.pos.Y, (int)otherDef.size.X, (int)otherDef.size.Y);
        }

        internal void Show()
        {
            Result = -1;
            partyWindow.Show();
            otherWindow.Show();
            partyWindow.IsUsing = true;
            otherWindow.IsUsing = false;
        }

        internal void Hide()
        {
            partyWindow.Hide();
            otherWindow.Hide();
        }

        internal void DiluteAlpha(int divisor)
        {
            partyWindow.DiluteAlpha(divisor);
            otherWindow.DiluteAlpha(divisor);
        }

        internal void Release()
        {
        }

        internal void Update()
        {
            partyWindow.Update();
            otherWindow.Update();
            // Both windows keep animating while they open or close; only key handling waits until
            // the window is fully shown.
            if (WindowState != CommonWindow.WindowState.SHOW_WINDOW)
            {
                return;
            }

            bool cancel = Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU);
            if (partyWindow.IsUsing)
            {
                if (cancel)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                    Result = -2;
                }
                else if (partyWindow.Result >= 0)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.decide);
                    partyWindow.SelectingIndex = partyWindow.Result;
                    partyWindow.IsUsing = false;
                    otherWindow.IsUsing = true;
                }
            }
            else if (cancel)
            {
                // Cancelling in the reserve list only steps back to the party list and does not
                // end this window.
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                BackToParty();
            }
            else if (otherWindow.Result >= 0)
            {
                // Swap may refuse the pair. Either way, control returns to the party list with the
                // remembered index cleared.
                Swap(partyWindow.SelectingIndex, otherWindow.Result);
                BackToParty();
            }
        }

        // 控えの空き枠を選ぶと、二人以上いるパーティからその人を控えに回す
        private void Swap(int partyIndex, int otherIndex)
        {
            var party = p.owner.Parent.owner.data.party;
            // The swap is refused with the cancel sound when the party index is not a current
            // player, or when an empty reserve slot is chosen while only one player is left.
            // Example: with two players and one reserve, picking reserve slot 1 removes the chosen
            // player and appends them to the reserves, leaving one player.
            if (partyIndex >= party.PlayerCount || (otherIndex >= party.ReserveCount && party.PlayerCount <= 1))
            {
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                return;
            }
            Audio.PlaySound(p.owner.Parent.owner.se.decide);
            var member = party.Players[partyIndex];
            if (otherIndex < party.ReserveCount)
            {
                party.Players[partyIndex] = party.Reserves[otherIndex];
                party.Reserves[otherIndex] = member;
            }
            else
            {
                party.Players.RemoveAt(partyIndex);
                party.Reserves.Add(member);
            }
            // This runs after either branch, so the party characters always match the new lineup.
            p.owner.RefreshPartyChr();
        }

        private void BackToParty()
        {
            partyWindow.SelectingIndex = -1;
            partyWindow.IsUsing = true;
            otherWindow.IsUsing = false;
            partyWindow.Unlock();
            otherWindow.Unlock();
        }

        internal void Draw()
        {
            partyWindow.Draw();
            otherWindow.Draw();
        }
    }
}
