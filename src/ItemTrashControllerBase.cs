/*
 * Abstract contract for a controller that lets the player discard items, either to take a newly
 * obtained one or simply to throw one away. Concrete classes supply initialize, show, update, draw
 * and isVisible.
 */
using System;
using Mellero.Common;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    abstract class ItemTrashControllerBase
    {
        #region Memvers
        internal enum TrashState
        {
            HIDE = 0,       //仮
            INIT = 1,       //初期化（一回目に呼び出すもの）
            ITEMSELECT = 2, //アイテム選択中→「捨てる」「（新しく拾った物を）すてない」を選択中
            ASKSELECT = 3   //強制的に手持ちを捨てて新しいものをもつか（「すてる」を必ず選ぶ、キャンセルでアイテム選びに戻る）                
        };
        internal enum TrashMode
        {
            ADD_NEW_ITEM = 0,      //取ったものを持つ
            JUST_THROW_AWAY = 1    //捨てる,(強制手放し)
        }

        internal TrashMode mode;
        #endregion

        //初期化
        internal abstract void initialize(MapScene mapScene);

        /// <summary>
        /// Opens the controller in the given mode for newItem, with newItemNum as its count.
        /// </summary>
        internal abstract void show(TrashMode mode, Guid newItem, int newItemNum);


        internal abstract void update();
        internal abstract void draw();
        internal abstract bool isVisible();

    }
}
