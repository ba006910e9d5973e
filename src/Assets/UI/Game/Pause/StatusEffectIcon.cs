/*
 * Sets a status effect's sprite and the radial image's fill amount, which Unity clamps to the
 * range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectIcon : MonoBehaviour
{
	[SerializeField] private Image _icon;
	[SerializeField] private Image _radialFill;

	public void SetIcon(Sprite sprite) => _icon.sprite = sprite;

	public void SetRadialFill(float value) => _radialFill.fillAmount = value;
}
