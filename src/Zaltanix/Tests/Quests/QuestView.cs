/*
 * Displays one quest: its id, definition key, reward list, a label and bar for each progress
 * check, and a background sprite that depends on completion. Progress values come from the
 * injected QuestsSystem. While shown, the view holds subscriptions to the model data's claimed and
 * completion changes. Clean disposes them, so a view reused for another quest subscribes anew on
 * its next Show.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game.Resources;
using Zaltanix.Kernel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class QuestView : View<Quest>
    {
        [SerializeField] private Image _backgroundImage = null;
        
        [SerializeField] private TextMeshProUGUI _titleLabel = null;
        [SerializeField] private TextMeshProUGUI _definitionLabel = null;
        [SerializeField] private TextMeshProUGUI _rewardsLabel = null;

        /// <summary>
        /// Indexed by check number, so each array needs at least as many elements as the quest has
        /// checks; Show hides the entries beyond that.
        /// </summary>
        [SerializeField] private TextMeshProUGUI[] _progressLabel = null;
        [SerializeField] private Slider[] _progressBar = null;
        
        [SerializeField] [Header("Parameters")] private Sprite _normalSprite = null;
        [SerializeField] private Sprite _completedSprite = null;
        
        [Inject] private QuestsSystem _questsSystem = null;
        [Inject] private IMessageBusGlobalSubscriber _messageBus = null;

        /// <summary>
        /// Created on the first Show and kept for the view's life; _isSubscribed tells whether it
        /// currently holds live subscriptions.
        /// </summary>
        private List<IDisposable> _subscriptions = null;
        private bool _isSubscribed = false;
        
        protected override void Show(Quest model)
        {
            _titleLabel.text = model.Id;
            _definitionLabel.text = model.DefinitionKey;

            string rewardsText = string.Empty;
            // Each reward adds one line: a reward with id R and amount 50 gives " * R 50" followed
            // by a newline.
            for (int i = 0; i < model.RewardsCount; i++)
            {
                rewardsText += $" * {model.GetResourceRewardId(i)} {model.GetResourceRewardAmount(i)}\n";
            }
            _rewardsLabel.text = rewardsText;
            
            for (int i = 0; i < model.ChecksCount; i++)
            {
                int value = _questsSystem.GetCurrentProgress(model.GetCheckType(i), model.GetContext(i),
                    model.GetParameter(i), model.GetInitialValue(i));
                
                _progressLabel[i].text = $"{value}/{model.GetTargetValue(i)}";
                // Both operands are cast to float so the bar gets a fraction rather than an
                // integer division result: 3 of 10 gives 0.3, not 0.
                _progressBar[i].value = (float)value / (float)model.GetTargetValue(i);
                _progressLabel[i].gameObject.SetActive(true);
                _progressBar[i].gameObject.SetActive(true);
            }

            // Bars and labels are hidden in separate loops, so the two arrays may differ in
            // length.
            for (int i = model.ChecksCount; i < _progressBar.Length; i++)
            {
                _progressBar[i].gameObject.SetActive(false);
            }
            for (int i = model.ChecksCount; i < _progressLabel.Length; i++)
            {
                _progressLabel[i].gameObject.SetActive(false);
            }

            if (model.IsCompleted)
            {
                _backgroundImage.sprite = _completedSprite;
            }
            else
            {
                _backgroundImage.sprite = _normalSprite;
            }
            
            if (_subscriptions == null)
            {
                _subscriptions = new List<IDisposable>();
            }
            // Subscribe returns early when already subscribed, so a repeated Show does not add a
            // second pair of subscriptions.
            Subscribe();
        }

        public override void Clean()
        {
            Unsubscribe();
            base.Clean();
        }

        public void OnClick()
        {
            if (Model.IsClaimed)
            {
                return;
            }
            
            if (Model.IsCompleted)
            {
            }
        }

        private void Subscribe()
        {
            if (_isSubscribed)
            {
                return;
            }
            
            _subscriptions.Add(Model.Data.SubscribeToClaimed(OnClaimedValueChange));
            _subscriptions.Add(Model.Data.SubscribeToCompletion(OnCompletedValueChange));
            _isSubscribed = true;
        }

        private void Unsubscribe()
        {
            if (!_isSubscribed)
            {
                return;
            }

            // Each disposable is released, then the list is cleared so the next Subscribe starts
            // empty.
            foreach (IDisposable disposable in _subscriptions)
            {
                disposable.Dispose();
            }
            
            _subscriptions.Clear();
            _isSubscribed = false;
        }

        private void OnClaimedValueChange(bool claimed)
        {
            
        }

        private void OnCompletedValueChange(bool completed)
        {
            
        }
    }
}
