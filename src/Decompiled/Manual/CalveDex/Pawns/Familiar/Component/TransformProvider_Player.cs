/*
 * Supplies, as an ITransformProvider, the actions-facing transform of the familiar's actions
 * controller, reached through the FamiliarAction. OnValidate fills that reference from the same
 * GameObject when unset.
 */
using System;


namespace CalveDex.Pawns
{
    using UnityEngine;

    [Serializable]
    public class TransformProvider_Player : ITransformProvider
    {
        [SerializeField]
        private FamiliarAction _familiarAction;

        public void Initialize() { }
        public Transform GetTransform() => _familiarAction.Familiar.FamiliarActionsController.ActionsFacingTransform;

        public void OnValidate(MonoBehaviour monoBehaviour)
        {
            if (_familiarAction == null)
                _familiarAction = monoBehaviour.GetComponent<FamiliarAction>();
        }
    }
}
