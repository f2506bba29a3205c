/*
 * Supplies account windows with a deferred loading-window factory and a close routine that tears
 * down a window's controller before running the stored callback.
 */
using System;
using Common.Server.Web;
using UnityEngine;

namespace Common.Account
{
    public class AccountHelper : MonoBehaviour
    {
        public GameObject loadingWindow;
        private Action onClose;

        /// <summary>
        /// Nothing opens until a connection invokes the factory, and the created window must
        /// implement IConnectionController for the cast.
        /// </summary>
        public Func<IConnectionController> GetOpenLoadingWindow(WindowsController windowsController) => () => (IConnectionController)windowsController.Create(loadingWindow);

        public void CloseVoxelAccountWindow(Window window)
        {
            window.WindowsController.CloseAllPrevious(window);
            window.WindowsController.Dispose();
            onClose?.Invoke();
        }

        public void SetOnClose(Action onClose) => this.onClose = onClose;
    }
}
