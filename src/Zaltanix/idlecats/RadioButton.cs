/*
 * Extends BasicButton into one member of a selectable group. SetRadioButtonCallback routes the
 * base success callback to a handler that passes this button to the group's delegate. Select and
 * Deselect set isSelected and replay the stored tweens. The delegate is dropped on disable, so it
 * must be set again after re-enabling.
 */
using zaltanix.coreserver.protocol;
using zaltanix.ui;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class RadioButton : BasicButton
	{
		public delegate void OnRadioButtonClick(RadioButton radioButton);

		public bool isSelected { get; protected set; }
		public int index { get; protected set; }

		protected OnRadioButtonClick _radioButtonCallback;
		protected Tween _selectedTween;
		protected Tween _deselectedTween;

		/// <summary>
		/// Kills the earlier tween before storing the new one, so repeated setup leaves no old
		/// tween alive.
		/// </summary>
		public void SetSelectedTween(Tween selectedTween)
		{
			if (_selectedTween != null)
			{
				_selectedTween.Kill();
			}

			_selectedTween = selectedTween;
		}

		public void SetDeselectedTween(Tween deselectedTween)
		{
			if (_deselectedTween != null)
			{
				_deselectedTween.Kill();
			}

			_deselectedTween = deselectedTween;
		}

		public void SetIndex(int newindex)
		{
			index = newindex;
		}

		public void SetRadioButtonCallback(OnRadioButtonClick radioButtonCallback)
		{
			_radioButtonCallback = radioButtonCallback;
			SetSuccessCallback(OnRadioButtonInternalClick);
		}

		protected virtual void OnDisable()
		{
			_radioButtonCallback = null;
		}

		public void Select()
		{
			isSelected = true;

			if (_selectedTween != null)
			{
				_selectedTween.Restart();
				_selectedTween.PlayForward();
			}
		}
		
		public void Deselect()
		{
			isSelected = false;

			if (_deselectedTween != null)
			{
				_deselectedTween.Restart();
				_deselectedTween.PlayForward();
			}
			else if (_selectedTween != null)
			{
				_selectedTween.Goto(Mathf.Infinity);
				_selectedTween.PlayBackwards();
			}
		}

		private void OnRadioButtonInternalClick()
		{
			if (_radioButtonCallback != null)
			{
				_radioButtonCallback(this);
			}
		}
	}
}
