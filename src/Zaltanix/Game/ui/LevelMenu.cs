/*
 * Fills a scroller with 1000 generated rows labelled "Level 0" to "Level 999". The first
 * Initialize builds the list, sets this menu as the scroller's delegate, and gives the scroller
 * the pooled cell controller found under "LevelCellView" before reloading. Later calls do nothing
 * because the list already exists. Cells have a fixed height of 100, and each one is requested
 * from the scroller with its row's LevelData.
 */
using System;
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.corebase.battle;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Game.UI;
using Zaltanix.Multilang.Controllers;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Zaltanix.Frameworks.MVC;
using Zenject;

namespace zaltanix.game.ui
{
    public class LevelMenu : BasicMenu, IEnhancedScrollerDelegate
    {
        public EnhancedScroller scroller;

        List<LevelData> _dataList;

        public void Initialize()
        {
            // The null list acts as the first-run flag, so setup and ReloadData happen only once.
            if (_dataList == null)
            {
                scroller.Delegate = this;

                _dataList = new List<LevelData>();
                for (int i = 0; i < 1000; i++)
                {
                    LevelData levelData = new LevelData();
                    levelData.text = "Level " + i.ToString();
                    _dataList.Add(levelData);
                }

                DiContainer container = GameObject.FindObjectOfType<Zenject.SceneContext>().Container;
                PooledByTypeController pooledByTypeController = container.Resolve<PooledByTypeController>();
                GenericPooledController levelCellController = pooledByTypeController.FindPool("LevelCellView");

                scroller.SetCellController(levelCellController);

                scroller.ReloadData();
            }
        }

        #region IEnhancedScrollerDelegate Implementation

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _dataList.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 100f;
        }

        public EnhancedUI.EnhancedScroller.IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller receives the row's data object and returns a cell view for it, which is
            // cast to LevelCellView.
            LevelCellView cellView = scroller.GetCellView(_dataList[dataIndex]) as LevelCellView;
            cellView.name = "Cell " + dataIndex.ToString();

            return cellView;
        }

        #endregion
    }
}
