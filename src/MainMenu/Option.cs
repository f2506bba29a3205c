/*
 * Base for option windows whose choices are child Tile components, indexed in the order
 * GetComponentsInChildren returns them. On creation the current choice is highlighted. Change
 * moves the highlight, lets the subclass store the new choice, and then completes the menu action
 * unless ReturnAfterChange is false.
 */
using UnityEngine;

namespace MainMenu
{
    public abstract class Option : Window
    {
        protected Tile[] tiles;

        protected abstract int CurrentId { get; }
        protected abstract void OnChange(int id);

        public virtual bool ReturnAfterChange
        {
            get { return true; }
        }

        protected override void OnCreate()
        {
            tiles = GetComponentsInChildren<Tile>();
            Select(CurrentId);
        }

        public virtual void OnSelect(int id)
        {
        }

        public void Change(int id)
        {
            // CurrentId has to be read before OnChange updates it, or the old tile would keep its
            // highlight.
            Deselect(CurrentId);
            Select(id);
            OnChange(id);
            if(ReturnAfterChange) {
                Menu.CompleteAction(this);
            }
        }

        private void Deselect(int id)
        {
            UIEffect.effect.RestoreColor(tiles[id]);
        }

        private void Select(int id)
        {
            UIEffect.effect.Select(tiles[id]);
            OnSelect(id);
        }

        protected Transform OptionsContainer
        {
            get { return transform.Find("Options"); }
        }
    }
}
