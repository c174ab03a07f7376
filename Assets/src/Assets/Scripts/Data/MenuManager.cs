/*
 * Singleton that feeds the surgery list and description views and starts the chosen surgery. Views
 * are registered through the setters. SetSurgeryItemList must run before SetCurrentSurgery, and
 * SetCurrentSurgery before StartNewSurgery, since each one reads what the one before it stored.
 * Two mode fields are kept apart: CheckedMode holds the pick made in the menu and is copied into
 * CurrentMode only when a surgery starts, while Show resets CurrentMode to Exercise.
 */
using UI;
using CutChecker.Common;
using CutChecker.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Enums;

namespace Assets.Scripts.Data
{
    public class MenuManager
    {
        private MenuManager()
        {
        }

        private static MenuManager instance = new MenuManager();
        private IEnumerable<SurgeryDescription> surgeryItemList;
        private MenuUIController menuUIController;
        private DescriptionViewController descriptionController;
        private SurgeryItemListController surgeryItemListController;
        private SurgeryDescription currentSurgery;
        /// <summary>
        /// Stays int.MinValue until SetCurrentSurgery picks a surgery; StartNewSurgery passes it on
        /// to SurgeryManager.
        /// </summary>
        private int currentSurgeryIndex = int.MinValue;
        public SurgeryControllerMode CheckedMode;
        public SurgeryControllerMode CurrentMode = SurgeryControllerMode.Exercise;
        /// <summary>
        /// Preview textures cached by surgery index, so each preview image is decoded at most once;
        /// slots not yet visited hold null.
        /// </summary>
        private List<Texture2D> previewImageTextures = new List<Texture2D>();

        public static MenuManager Instance => instance;

        public void ClearData()
        {
        }

        public int CurrentSurgeryIndex => this.currentSurgeryIndex;

        public void SetUIController(MenuUIController menuUIController)
        {
            this.menuUIController = menuUIController;
        }

        public void SetSurgeryListController(SurgeryItemListController controller)
        {
            surgeryItemListController = controller;
        }

        public void SetDescriptionController(DescriptionViewController viewController)
        {
            descriptionController = viewController;
        }

        public void SetModeItems(IEnumerable<string> items)
        {
        }

        /// <summary>
        /// A null list still reaches the list view, as an empty set of names.
        /// </summary>
        public void SetSurgeryItemList(IEnumerable<SurgeryDescription> itemList)
        {
            surgeryItemList = itemList;
            var itemNames = new List<string>();
            if (itemList != null)
            {
                foreach (var surgeryItem in itemList)
                {
                    itemNames.Add(surgeryItem.Name);
                }
            }

            surgeryItemListController.SetItems(itemNames);
        }

        public void SetCurrentSurgery(int index)
        {
            currentSurgeryIndex = index;
            currentSurgery = surgeryItemList.ElementAt(index);
            descriptionController.SetHeader(currentSurgery.Name);
            descriptionController.SetText(currentSurgery.Description);
            // Pads the cache with nulls until index is valid. From Count 0 and index 2, the loop
            // runs i = -1, 0, 1 and adds three slots, leaving Count 3.
            if (index > this.previewImageTextures.Count - 1)
            {
                for (int i = this.previewImageTextures.Count - 1; i < index; i++)
                {
                    this.previewImageTextures.Add(null);
                }
            }

            // Decodes only on the first visit; a surgery without a preview image leaves null,
            // which is passed to the view as is.
            if (this.previewImageTextures[index] == null && currentSurgery.PreviewImage != null)
            {
                this.previewImageTextures[index] = ImageConvert.ImageConverter.GetTextureFromBitmap(currentSurgery.PreviewImage);
            }

            descriptionController.SetPreviewImage(this.previewImageTextures[index]);
        }

        public void SetCurrentSurgeryMode(SurgeryControllerMode mode)
        {
            CurrentMode = mode;
        }

        /// <summary>
        /// Opening the menu always resets the mode to Exercise.
        /// </summary>
        public void Show()
        {
            CurrentMode = SurgeryControllerMode.Exercise;
            ScreenLoader.Instance.LoadScreen(Screens.Description);
        }

        /// <summary>
        /// Needs SetCurrentSurgery first, since it hands currentSurgery and its index on; the mode
        /// selector and logout button are locked while the surgery runs.
        /// </summary>
        internal void StartNewSurgery()
        {
            CurrentMode = CheckedMode;
            descriptionController.ModeSelecterViewController.SetInteractable(false);
            CommonManager.Instance.TitleViewController.SetLogoutButtonInteractable(false);
            InstrumentsViewController.Instance.Clear();
            menuUIController.StartNewSurgery(currentSurgery, CurrentMode);
            SurgeryManager.Instance.CurrentSurgeryIndex = currentSurgeryIndex;
            SurgeryManager.Instance.ShowInstrumentsPanel();
            NewSurgeryWindowController.Instance.Init(true);
        }
    }
}
