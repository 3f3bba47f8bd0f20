/*
 * Builds a tree of render objects from a menu layout and passes lifecycle calls and menu queries
 * on to it. The constructor creates one root per top-level item and recurses into sub-items depth
 * first. It records every node in a flat list and every menu container in build order. Lifecycle
 * calls go to each root. Selection queries go to the first menu container built. Indexed slider
 * and spin queries take the first non-negative answer from the roots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // MenuSettings のレイアウトから描画ツリーを作り、問い合わせをツリーへ流す
    internal class LayoutDrawer
    {
        /// <summary>
        /// Top-level nodes only. Every call fanned out to the tree starts from these.
        /// </summary>
        private List<AbstractRenderObject> roots = new List<AbstractRenderObject>();
        /// <summary>
        /// Every node in depth-first creation order, with parents before their children.
        /// getRenderObjects hands back this same list.
        /// </summary>
        private List<AbstractRenderObject> renderObjects = new List<AbstractRenderObject>();
        /// <summary>
        /// Menu containers in creation order. Index 0 is the focused one, and every containerIndex
        /// argument indexes this list.
        /// </summary>
        private List<MenuContainer> menuContainers = new List<MenuContainer>();

        internal LayoutDrawer(GameMain gameMain, Catalog catalog, MenuSettings menuSettings, bool isPreview)
        {
            foreach (var item in menuSettings.items)
            {
                roots.Add(Create(gameMain, catalog, null, item, isPreview));
            }
            // Runs once after all nodes exist, so each root is configured with its complete
            // subtree in place.
            ConfigureContentProperty(-1);
        }

        private AbstractRenderObject Create(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem item, bool isPreview)
        {
            AbstractRenderObject result;
            // Any direct child of a menu container becomes a sub-container, whatever its
            // layoutObjectType.
            if (parent is MenuContainer)
            {
                result = new MenuSubContainer(gameMain, catalog, parent, item, isPreview);
            }
            else
            {
                switch (item.layoutObjectType)
                {
                    case MenuSettings.MenuItem.LayoutObjectType.MenuContainer:
                        // Only the first menu container created gets true here. Because creation
                        // is depth first, that is the first container met in the layout.
                        var menuContainer = new MenuContainer(gameMain, catalog, parent, item, menuContainers.Count == 0);
                        menuContainers.Add(menuContainer);
                        result = menuContainer;
                        break;
                    case MenuSettings.MenuItem.LayoutObjectType.RenderContainer:
                        result = new RenderContainer(catalog, parent, item, isPreview);
                        break;
                    case MenuSettings.MenuItem.LayoutObjectType.SliderPanel:
                        result = new SliderPanel(gameMain, catalog, parent, item, isPreview);
                        break;
                    case MenuSettings.MenuItem.LayoutObjectType.SpinPanel:
                        result = new SpinPanel(gameMain, catalog, parent, item, isPreview);
                        break;
                    default:
                        result = new RenderPanel(gameMain, catalog, parent, item, isPreview);
                        break;
                }
            }
            // Added before its children are built, which keeps the flat list parents-first.
            renderObjects.Add(result);
            foreach (var subItem in item.subItems)
            {
                // Children go into renderObjects but never into roots.
                Create(gameMain, catalog, result, subItem, isPreview);
            }
            return result;
        }

        private MenuContainer Focused
        {
            // The first menu container built. When the layout has none this is null, and the
            // selection methods below return -1, NONE or Guid.Empty.
            get { return menuContainers.FirstOrDefault(); }
        }

        internal void Update()
        {
            roots.ForEach(x => x.Update());
        }

        internal void Draw()
        {
            roots.ForEach(x => x.Draw());
        }

        internal void Release()
        {
            roots.ForEach(x => x.Release());
        }

        internal void Show()
        {
            roots.ForEach(x => x.Show());
        }

        internal void Hide()
        {
            roots.ForEach(x => x.Hide());
        }

        internal void Lock()
        {
            roots.ForEach(x => x.Lock());
        }

        internal void UnLock()
        {
            roots.ForEach(x => x.UnLock());
        }

        internal List<AbstractRenderObject> getRenderObjects()
        {
            return renderObjects;
        }

        internal int GetSelectIndex()
        {
            return Focused == null ? -1 : Focused.GetSelectIndexWithChildern();
        }

        internal MenuSettings.MenuItem.ActionTypes GetSelectAction()
        {
            return Focused == null ? MenuSettings.MenuItem.ActionTypes.NONE : Focused.GetAction();
        }

        internal Guid GetSelectOpenMenuGuid()
        {
            return Focused == null ? Guid.Empty : Focused.GetSelectOpenMenuGuidWithChildern();
        }

        internal bool IsAnytingVisible()
        {
            return roots.Any(x => x.IsVisibleWithChildern());
        }

        internal bool IsAnytingInOutAnimating()
        {
            return roots.Any(x => x.IsInOutAnimatingWithChildern());
        }

        internal bool HaveDecidedByTouch()
        {
            return roots.Any(x => x.HaveDecidedByTouch());
        }

        internal Tuple<bool, int> ForceUpdateSubContainerTouch()
        {
            // Checks roots in order and returns the first result whose Item1 is true. If none
            // reports one, it returns (false, -1).
            foreach (var root in roots)
            {
                var result = root.ForceUpdateSubContainerTouch();
                if (result.Item1)
                {
                    return result;
                }
            }
            return Tuple.Create(false, -1);
        }

        internal void ConfigureContentProperty(int maximumContent)
        {
            roots.ForEach(x => x.ConfigureContentProperty(maximumContent));
        }

        internal void ConfigureContentProperty(int maximumContent, int containerIndex)
        {
            // A negative or too-large index does nothing. A valid index passes that container to
            // every root, not only to the root that holds it.
            if (containerIndex < 0 || menuContainers.Count <= containerIndex)
            {
                return;
            }
            roots.ForEach(x => x.ConfigureContentProperty(maximumContent, menuContainers[containerIndex]));
        }

        internal void UpdateGameContent(AbstractRenderObject.GameContent gameContent)
        {
            roots.ForEach(x => x.UpdateGameContent(gameContent));
        }

        internal void ChangeSubMenuContainerRenderStatus(AbstractRenderObject.RenderStatus renderStatus)
        {
            ChangeSubMenuContainerRenderStatus(renderStatus, false);
        }

        internal void ChangeSubMenuContainerRenderStatus(AbstractRenderObject.RenderStatus renderStatus, bool overrride)
        {
            roots.ForEach(x => x.ChangeSubMenuContainerRenderStatus(renderStatus, overrride));
        }

        internal float GetSliderValueWithIndex(int index)
        {
            // The first non-negative answer among the roots wins. If no root has the index,
            // FirstOrDefault returns the float default, so a missing slider reads as 0.
            return roots.Select(x => x.GetSliderValueWithChildern(index)).FirstOrDefault(x => x >= 0);
        }

        internal void SetSliderValueWithIndex(float value, int index)
        {
            // Sent to every root rather than only to the one that owns the index.
            roots.ForEach(x => x.SetSliderValueWithChildern(value, index));
        }

        internal float GetSliderMamixmumValueWithIndex(int index)
        {
            // Takes the largest maximum any root reports, with no filtering. DefaultIfEmpty
            // supplies 1 only when there are no roots at all.
            return roots.Select(x => x.GetSliderMaximumValueWithChildern(index)).DefaultIfEmpty(1f).Max();
        }

        internal int GetSpinValueWithIndex(int index)
        {
            // Same rule as the slider getter: a spin that no root has reads as 0.
            return roots.Select(x => x.GetSpinValueWithChildern(index)).FirstOrDefault(x => x >= 0);
        }

        internal void SetSpinValueWithIndex(int value, int index)
        {
            roots.ForEach(x => x.SetSpinValueWithChildern(value, index));
        }

        internal bool GoNextSubPanel(int containerIndex, AbstractRenderObject.NextObjectTypes nextObjectTypes)
        {
            // An index at or past the end returns false without calling any container.
            return containerIndex < menuContainers.Count && menuContainers[containerIndex].GoNextSubContainer(nextObjectTypes);
        }

        internal bool GoPreviousSubPanel(int containerIndex)
        {
            return containerIndex < menuContainers.Count && menuContainers[containerIndex].GoPreviousSubContainer();
        }

        internal void SetSelectIndex(int index)
        {
            // Does nothing when the layout has no menu container.
            Focused?.SetSelectIndexWithChildern(index);
        }

        internal void EnableSubPanel(bool enable, int index)
        {
            Focused?.EnableSubPanelWithChildern(enable, index);
        }
    }
}
