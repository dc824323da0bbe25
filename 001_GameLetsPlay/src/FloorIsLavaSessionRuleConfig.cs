/*
 * Asset holding the lava material, the layer collect zones are moved to, and the title and task
 * localization keys; CreateRuntime builds a FloorIsLavaSessionRule bound to it.
 */
using UnityEngine;

namespace Game.LetsPlay
{
	[CreateAssetMenu(fileName = "FloorIsLavaSessionRuleConfig", menuName = "Solbetor/TransferStation/New FloorIsLavaSessionRuleConfig")]
	public sealed class FloorIsLavaSessionRuleConfig : PlaySessionRuleConfig
	{
		[SerializeField] private Material _lavaMaterial;
		/// <summary>
		/// Assigned directly to GameObject.layer, so it must be a valid Unity layer index (0 to
		/// 31).
		/// </summary>
		[SerializeField] private int _layerForInteractable;
		public string title;
		public string task;
		
		public Material LavaMaterial => _lavaMaterial;
		public int LayerForInteractable => _layerForInteractable;
		
		public override IPlaySessionRule CreateRuntime()
		{
			return new FloorIsLavaSessionRule(this);
		}
	}
}
