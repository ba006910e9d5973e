/*
 * Base for passive effects. Subclasses supply the apply and unapply behaviour and their compendium
 * text, while Apply and Unapply run those hooks and record the applied state.
 */
using UnityEngine;

namespace CalveDex.Pawns
{
    public abstract class FamiliarPassive : MonoBehaviour
    {
        private bool _isApplied;

        public abstract string GetCompendiumDescription();
        protected abstract void OnApply();
        protected abstract void OnUnapply();

        public void Apply()
        {
            OnApply();
            _isApplied = true;
        }

        public void Unapply()
        {
            OnUnapply();
            _isApplied = false;
        }
    }
}
