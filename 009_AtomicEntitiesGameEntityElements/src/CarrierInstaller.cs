/*
 * Installs a scene-configured Carrier on an entity. It binds the trajectory preview, adds the
 * carrier to the player intent resolver, and registers it as both the carrier element and a
 * behaviour. It also makes the human motor's look-rotation condition hold while something is
 * carried.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class CarrierInstaller : SceneGameEntityInstaller
    {
        [SerializeField]
        private CarrierTrajectoryPreview _trajectoryPreview;

        [SerializeField]
        private Carrier _carrier;

        private bool AsLookingCondition()
        {
            return _carrier.IsCarried;
        }

        public override void Install(IGameEntity entity)
        {
            _trajectoryPreview.Install(_carrier);
            GameEntityElementsAPI.GetPlayerIntentResolver(entity).Add(_carrier);
            
            GameEntityElementsAPI.AddCarrier(entity, _carrier);
            
            entity.AddBehaviour(_carrier);
            // The same method is added on pickup and removed on release, so the look condition is
            // present only while the entity holds an item, and the method also checks IsCarried
            // itself.
            entity.AddBehaviour(new CarrierBehaviour(isCarried =>
            {
                if (isCarried)
                {
                    GameEntityElementsAPI.GetHumanMotor(entity).RotationModeAsLookingCondition.Add(AsLookingCondition);
                    return;
                }
                
                GameEntityElementsAPI.GetHumanMotor(entity).RotationModeAsLookingCondition.Remove(AsLookingCondition);
            }));
        }
    }
}
