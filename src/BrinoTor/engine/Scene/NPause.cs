/*
 * Base class for the pause-menu controller. It declares the menu state enum and the abstract hooks
 * that a concrete controller implements, and it owns the window graphics that the menus share.
 * loadDefaultWindowResources creates Res and fills it, so it must run before Reset or
 * RefreshPartyChr, which both read Res. Each window texture is unloaded before being reloaded and
 * is wrapped in a WindowDrawer. Reset unloads the same textures and then calls the Release hook.
 * EvalFormula turns a formula string into RPN through Util and evaluates it on a float stack,
 * reading stats from a user Hero and a target Hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using Mellero.Engine;

namespace Mellero.Engine
{
    /// <summary>
    /// Subclasses supply input, drawing, state handling and skill or item use; this base only
    /// manages shared graphics, party face images and formula evaluation.
    /// </summary>
    internal abstract class MenuControllerBase
    {
        // MenuControllerのステートマシーン
        internal enum State
        {
            /// <summary>
            /// SelectTypeClose stores this value as its state, so a close entry in the menu maps to
            /// HIDE.
            /// </summary>
            HIDE,
            MAIN,               //メニューメイン画面
            ITEM,               //アイテム
            ITEMTARGET,         //アイテム使用対象
            SKILL,              //スキルウインドウ
            SKILLLIST,          //スキル一覧
            SKILLTARGET,        //スキル使用対象
            EQUIP,              //装備ウインドウ
            EQUIPLIST,          //装備品一覧
            EQUIPITEMLIST,      //装備アイテム一覧
            MEMBER,             //パーティーウインドウ
            DICTIONARY,         //図鑑ウインドウ
            MAP,                //マップ
            STATUS,             //ステータスウインドウ
            STATUSLIST,         //ステータスメンバー一覧
            SAVE,               //セーブ  
            SAVE_DIRECT,         //セーブ（Screenから直接起動されるパターン) 
            ASKSAVE,            //セーブ確認ウインドウ
            ASKSAVE_DIRECT,     //セーブ確認ウインドウ（Screenから直接起動されるパターン）
            LOAD,               //ロードウインドウ
            EXIT,               //タイトルに戻る
            CONFIG,             //コンフィグウインドウ
            CHANGE_VARIABLE,    //変数変更ウインドウ
        }

        internal abstract void Initialize();   //初期化処理
        internal abstract void Update();  //前回からの入力状態、及び画面状態の更新を行う
        internal abstract void Draw();    //画面の描画を行う
        internal abstract void UseSkill(Mellero.Common.GameData.Hero user, int target, NSkill skill);
        internal abstract bool UseItem(int target, Mellero.Common.GameData.Party.ItemStack itemStack);
        internal abstract void goToClose();
        internal abstract void Show();  //メニューを開く
        //Screen.cs から直接ウインドウを開くためのメソッド(主にセーブ用)
        internal abstract void ShowSaveScreen();  //メニューを開く
        internal abstract bool IsClosing(); //メニューを閉じようとしているか？
        internal abstract bool isVisible(); //メニューが表示されているかのフラグを取得（isViewプロパティと同じ目的だが、スクリプトでアクセスするため）
        internal abstract void ShowBottomWindows(); //メニュー下部の画面を表示　動作中のスクリプト等から利用される
        internal abstract void HideBottomWindows(); //メニュー下部の画面を隠す　動作中のスクリプト等から利用される
        internal abstract MenuControllerState GetMenuControllerState(State state, bool isBack);

        internal bool isCommonCalled = false;    // システム変数のコモンコールを設定したかどうか

        /// <summary>
        /// Only subclasses can assign this; the base class never reads it.
        /// </summary>
        public WindowParameters WindowParameters { get; protected set; }

        /// <summary>
        /// Must be set before the catalog-less loadDefaultWindowResources overload, before
        /// RefreshPartyChr(party, ...) and RefreshReserveChr, and before evaluating a formula that
        /// contains "rand", because all of these dereference it.
        /// </summary>
        public SceneBase Parent { get; set; }
        /// <summary>
        /// Null until loadDefaultWindowResources runs; each call replaces it with a fresh ParamSet.
        /// </summary>
        internal CommonWindow.ParamSet Res { get; set; }
        #region システム変数設定用　カーソルEnable
        internal abstract void EnableSideInput();
        internal abstract void DisableSideInput();
        #endregion
        #region システム変数設定用　変数ウィンドウ
        internal abstract void UpdateCloseAndSideInput();
        internal abstract void DrawCloseAndSideInput();
        internal abstract void ResetCloseAndSideInput();
        internal abstract bool IsTouchedClose();
        internal abstract bool IsTouchedLeft();
        internal abstract bool IsTouchedRight();
        #endregion

        /// <summary>
        /// Loaded textures are kept here so they can be unloaded later; each field is null whenever
        /// nothing is loaded for it.
        /// </summary>
        Texture messageWindowRes;
        Texture menuWindowRes;
        Texture choiceWindowRes;
        Texture menuSelectedRes;
        Texture menuSelectableRes;
        /// <summary>
        /// Held as a GfxResourceBase, but what is actually loaded and unloaded is the texture of
        /// the first item in its SliceAnimationSet.
        /// </summary>
        GfxResourceBase scrollRes;
        Texture subWindowRes;

        internal MenuControllerBase()
        {
        }

        /// <summary>
        /// Clears the detail character and party faces, then unloads each texture and nulls its
        /// field, so a second Reset skips the textures already freed. Throws if Res was never
        /// created.
        /// </summary>
        public void Reset()
        {
            Res.detailChr.Reset(false);

            UnloadPartyFaces(Res.partyChars);

            if (messageWindowRes != null) { Graphics.UnloadImage(messageWindowRes); messageWindowRes = null; }
            if (menuWindowRes != null) { Graphics.UnloadImage(menuWindowRes); menuWindowRes = null; }
            if (choiceWindowRes != null) { Graphics.UnloadImage(choiceWindowRes); choiceWindowRes = null; }
            if (menuSelectedRes != null) { Graphics.UnloadImage(menuSelectedRes); menuSelectedRes = null; }
            if (menuSelectableRes != null) { Graphics.UnloadImage(menuSelectableRes); menuSelectableRes = null; }
            // Unloads the same first-slice texture that loadDefaultWindowResources loaded for the
            // scroll icon.
            if (scrollRes != null) { Graphics.UnloadImage((scrollRes.gfxResourceId.getResource() as SliceAnimationSet).items[0].texture.getResource() as Texture); scrollRes = null; }
            if (subWindowRes != null) { Graphics.UnloadImage(subWindowRes); subWindowRes = null; }

            // Called last, so an override runs after the base resources are already freed.
            Release();
        }

        protected virtual void Release() { }

        /// <summary>
        /// Returns without doing anything when Parent is null, leaving Res.partyChars as it was.
        /// </summary>
        internal void RefreshPartyChr()
        {
            if (Parent == null)
            {
                return;
            }
            Res.partyChars = RefreshPartyChr(Parent.owner.data.party, Res.partyChars);
        }

        /// <summary>
        /// Takes its catalog from Parent.owner, so Parent must already be set.
        /// </summary>
        internal void loadDefaultWindowResources(GameSettings gs)
        {
            loadDefaultWindowResources(Parent.owner.catalog, gs);
        }

        /// <summary>
        /// MenuControllerクラスでウインドウの共通部品をロードする。
        /// </summary>
        internal void loadDefaultWindowResources(Catalog catalog, GameSettings gs)
        {
            // 画像等を切り替える可能性が制御クラスごとにあるのでここでフィールドにセットする
            Res = new CommonWindow.ParamSet();

            Res.gs = gs;
            Res.owner = this;

            // メッセージウインドウ
            MenuSettings msgWindowStgs = gs.messageWindowSettings;
            if (messageWindowRes != null) { Graphics.UnloadImage(messageWindowRes); messageWindowRes = null; }
            // Only the first background item counts; if its window Guid is empty the search stops
            // and messageWindowRes stays null.
            foreach (MenuSettings.MenuItem item in msgWindowStgs.items)
            {
                if (item.itemType == MenuSettings.MenuItem.ItemType.background)
                {
                    if (item.window == Guid.Empty) break;
                    messageWindowRes = catalog.getItemFromGuid(item.window) as Texture;
                    if (messageWindowRes != null)
                    {
                        Graphics.LoadImage(messageWindowRes);
                    }
                    break;
                }
            }

            // メニューウインドウロード
            if (menuWindowRes != null) { Graphics.UnloadImage(menuWindowRes); menuWindowRes = null; }
            // A Guid that is missing or is not a Texture gives null, and the WindowDrawer below is
            // then built with null.
            menuWindowRes = catalog.getItemFromGuid(gs.systemGraphics.menuWindow) as Texture;
            if (menuWindowRes != null)
            {
                Graphics.LoadImage(menuWindowRes);
            }

            // 選択肢ウインドウ
            if (choiceWindowRes != null) { Graphics.UnloadImage(choiceWindowRes); choiceWindowRes = null; }
            choiceWindowRes = catalog.getItemFromGuid(gs.systemGraphics.choiceWindow) as Texture;
            if (choiceWindowRes != null)
            {
                Graphics.LoadImage(choiceWindowRes);
            }

            if (menuSelectedRes != null) { Graphics.UnloadImage(menuSelectedRes); menuSelectedRes = null; }
            menuSelectedRes = catalog.getItemFromGuid(gs.systemGraphics.menuSelected) as Texture;
            if (menuSelectedRes != null)
            {
                Graphics.LoadImage(menuSelectedRes);
            }
            if (menuSelectableRes != null) { Graphics.UnloadImage(menuSelectableRes); menuSelectableRes = null; }
            menuSelectableRes = catalog.getItemFromGuid(gs.systemGraphics.menuSelectable) as Texture;
            if (menuSelectableRes != null)
            {
                Graphics.LoadImage(menuSelectableRes);
            }

            // The pause icon comes from a fixed path rather than from the catalog, and it is
            // loaded with division arguments 2 and 1.
            Character msgPauseRes = new Character();
            msgPauseRes.path = ".\\res\\system\\message_wait.png";
            Texture msgPauseImgId = Graphics.LoadImageDiv(msgPauseRes.path, 2, 1);

            if (scrollRes != null) { Graphics.UnloadImage((scrollRes.gfxResourceId.getResource() as SliceAnimationSet).items[0].texture.getResource() as Texture); scrollRes = null; }
            scrollRes = catalog.getItemFromGuid(gs.scrollIcon) as GfxResourceBase;
            if (scrollRes != null)
            {
                Graphics.LoadImage((scrollRes.gfxResourceId.getResource() as SliceAnimationSet).items[0].texture.getResource() as Texture);
            }

            if (subWindowRes != null) { Graphics.UnloadImage(subWindowRes); subWindowRes = null; }
            subWindowRes = catalog.getItemFromGuid(gs.systemGraphics.subMenuWindow) as Texture;
            if (subWindowRes != null)
            {
                Graphics.LoadImage(subWindowRes);
            }

            // The drawers are created even for textures that resolved to null.
            Res.msgWindow = new WindowDrawer(messageWindowRes);
            Res.window = new WindowDrawer(menuWindowRes);
            Res.subWindow = new WindowDrawer(subWindowRes);
            Res.choicesWindow = new WindowDrawer(choiceWindowRes);
            Res.unselBox = new WindowDrawer(menuSelectableRes);
            Res.selBox = new WindowDrawer(menuSelectedRes);
            Res.textDrawer = new TextDrawer(1);
            // ページ送りアイコンロード
            Res.pageImgId = catalog.getItemFromGuid<Texture>(catalog.getGameSettings().pageIcon);
            if (Res.pageImgId == null)
                Res.pageImgId = Texture.getDefaultCommonTexture(Texture.CommonTexture.PAGE_ICON);
            Res.msgPauseImgId = msgPauseImgId;
            Res.msgPauseRes = msgPauseRes;
            // Runs after Res exists, because it writes the new Res.partyChars.
            RefreshPartyChr();
            // Starts with no graphic and gets the equip-effect icon only when that Guid resolves
            // to a GfxResourceBase.
            Res.detailChr = new MapCharacter(null, false);
            GfxResourceBase equipEffectIcon = catalog.getItemFromGuid(gs.equipEffectIcon) as GfxResourceBase;
            if (equipEffectIcon != null) Res.detailChr.ChangeGraphic(equipEffectIcon);
        }

        /// <summary>
        /// Builds a new array with one entry per party member. Each entry always gets
        /// ChangeGraphic, with a null face when the face set is missing. The images of the old
        /// array are unloaded only after the new ones are loaded, and the caller must keep the
        /// returned array in place of the old one.
        /// </summary>
        internal CommonWindow.ImageInstance[] RefreshPartyChr(Party party, CommonWindow.ImageInstance[] imageInstances)
        {
            CommonWindow.ImageInstance[] table = new CommonWindow.ImageInstance[party.PlayerCount];
            for (int i = 0; i < party.PlayerCount; i++)
            {
                SliceAnimationSet faceSet = Parent.owner.catalog.getItemFromGuid(party.getPlayerFace(i)) as SliceAnimationSet;
                Texture faceImg = null;
                table[i] = new CommonWindow.ImageInstance();
                if (faceSet != null)
                {
                    faceImg = faceSet.items[0].texture.getResource() as Texture;
                    Graphics.LoadImage(faceImg);
                }

                table[i].ChangeGraphic(faceImg, Parent.owner.catalog.getItemFromGuid<GfxResourceBase>(party.getPlayerGraphic(i)));
            }

            UnloadPartyFaces(imageInstances);

            return table;
        }

        /// <summary>
        /// Unlike the party version, an entry whose face set is missing never gets ChangeGraphic,
        /// so its map graphic is not set either.
        /// </summary>
        internal CommonWindow.ImageInstance[] RefreshReserveChr(Party party, CommonWindow.ImageInstance[] imageInstances)
        {
            Catalog catalog = Parent.owner.catalog;
            CommonWindow.ImageInstance[] table = new CommonWindow.ImageInstance[party.ReserveCount];
            for (int i = 0; i < party.ReserveCount; i++)
            {
                SliceAnimationSet reserveSet = catalog.getItemFromGuid(party.getOtherFace(i)) as SliceAnimationSet;
                table[i] = new CommonWindow.ImageInstance();
                if (reserveSet != null)
                {
                    Texture reserveImg = reserveSet.items[0].texture.getResource() as Texture;
                    Graphics.LoadImage(reserveImg);
                    table[i].ChangeGraphic(reserveImg, catalog.getItemFromGuid<GfxResourceBase>(party.getOtherGraphic(i)));
                }
            }
            UnloadPartyFaces(imageInstances);
            return table;
        }

        /// <summary>
        /// アイテムのクリティカル上昇効果の計算
        /// </summary>
        /// <param name="formula">式の文字列</param>
        /// <returns>計算結果</returns>
        internal float EvalFormula(string formula, Hero user, Hero target, Guid attackAttribute)
        {
            // フォーミュラに入っている単語を分解
            List<string> wordList = Util.ParseFormula(formula);
            // 計算順を無視しないよう並び替え
            wordList = Util.SortToRPN(wordList);

            // ダイス用の擬似数式処理
            return CalcRPN(wordList, user, target, attackAttribute);
        }

        #region 内部メソッド

        /// <summary>
        /// Accepts a null array, and skips entries whose image is null.
        /// </summary>
        private void UnloadPartyFaces(CommonWindow.ImageInstance[] imageInstances)
        {
            if (imageInstances != null)
            {
                foreach (CommonWindow.ImageInstance member in imageInstances)
                {
                    if (member.image != null)
                    {
                        Graphics.UnloadImage(member.image);
                    }
                }
            }
        }

        /// <summary>
        /// RPNをスタック型分解して計算する
        /// </summary>
        /// <param name="words">フォーミュラ文字</param>
        /// <returns>計算結果</returns>
        private float CalcRPN(List<string> words, Hero user, Hero target, Guid attackAttribute)
        {
            // The stack is seeded with 0, so an empty word list returns 0, and an operator that
            // lacks an operand takes this 0. Example: [10, a.atk, min] with user power 7 gives the
            // stack 0,10,7, then 0,7, and the method returns 7. Only the top value is returned;
            // anything below it is ignored.
            Stack<float> stack = new Stack<float>();
            stack.Push(0);
            foreach (string word in words)
            {
                switch (word)
                {
                    case "min":
                        stack.Push(Math.Min(stack.Pop(), stack.Pop()));
                        break;

                    case "max":
                        stack.Push(Math.Max(stack.Pop(), stack.Pop()));
                        break;

                    case "rand":
                        // The first Pop yields the operand pushed last, so for [1, 6, rand]
                        // GetRandom receives (6, 1).
                        stack.Push(Parent.M.GetRandom(stack.Pop(), stack.Pop()));
                        break;

                    case "*":
                        stack.Push(stack.Pop() * stack.Pop());
                        break;

                    case "/":
                        // The divisor is popped first because it was pushed last: [7, 2, /] gives
                        // 3.5.
                        float divider = stack.Pop();
                        try
                        {
                            float dividend = stack.Pop();
                            // Float division by zero does not throw, so the throw is explicit. A
                            // zero divisor shows the exception message and pushes 0.
                            if (divider == 0) throw new DivideByZeroException();
                            stack.Push(dividend / divider);
                        }
                        catch (DivideByZeroException ex)
                        {
                            MessageBox.Show(ex.Message);
                            stack.Push(0.0f);
                        }
                        break;

                    case "%":
                        // Works the same way as division: [7, 2, %] gives 1, and a zero right
                        // operand gives 0 after the message.
                        float remainder = stack.Pop();
                        try
                        {
                            float modDividend = stack.Pop();
                            if (remainder == 0) throw new DivideByZeroException();
                            stack.Push(modDividend % remainder);
                        }
                        catch (DivideByZeroException ex)
                        {
                            MessageBox.Show(ex.Message);
                            stack.Push(0.0f);
                        }
                        break;

                    case "+":
                        stack.Push(stack.Pop() + stack.Pop());
                        break;

                    case "-":
                        // The right operand is popped first: [5, 3, -] gives 5 - 3 = 2.
                        float subtractor = stack.Pop();
                        stack.Push(stack.Pop() - subtractor);
                        break;

                    case ",":
                        // ディライタはとくになにもしないで
                        break;

                    default:
                        float tempResult = 0;

                        // Numeric literals are pushed as they are; any other word is treated as a
                        // battle variable, and an unrecognised one yields 0.
                        if (Util.TryParse(word, ref tempResult))
                        {
                            stack.Push(tempResult);
                        }
                        else
                        {
                            stack.Push(parseBattleNum(word, user, target, attackAttribute));
                        }
                        break;
                }
            }

            return stack.Pop();
        }

        /// <summary>
        /// The "a." prefix reads the user and "b." reads the target. Any other prefix, a null Hero,
        /// or an unknown stat name returns 0.
        /// </summary>
        private float parseBattleNum(string word, Hero user, Hero target, Guid attackAttribute)
        {
            Hero referer = null;
            if (word.StartsWith("a."))
            {
                referer = user;
            }
            else if (word.StartsWith("b."))
            {
                referer = target;
            }

            if (referer != null)
            {
                // Strips the two-character prefix, so "b.def" is looked up as "def".
                word = word.Substring(2, word.Length - 2);

                switch (word)
                {
                    case "hp":
                        return referer.hitpoint;
                    case "mp":
                        return referer.magicpoint;
                    case "mhp":
                        return referer.maxHitpoint;
                    case "mmp":
                        return referer.maxMagicpoint;
                    case "atk":
                        return referer.power;
                    case "def":
                        return referer.vitality;
                    case "spd":
                        return referer.speed;
                    case "mgc":
                        return referer.magic;
                    case "eatk":
                        return referer.elementAttack;
                    case "edef":
                        // Gives a damage multiplier: a defense value of 25 for the attack
                        // attribute gives 1 - 0.25 = 0.75, and an attribute with no entry gives
                        // 1.0.
                        if (!referer.ElementDefense.ContainsKey(attackAttribute)) return 1.0f;
                        return 1.0f - (referer.ElementDefense[attackAttribute] / 100.0f);
                    default:
                        return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }



}
