/*
 * Window styled from "MyWindowStyle" that closes itself when OnCloseRequest is invoked.
 */
using System;
using System.Windows;
using Dravoto.CustomControls;


namespace VideoConverter.Views.Packs
{
    public partial class ActivatedKeyWindow : NonRectWindow
    {
        public ActivatedKeyWindow()
        {
            InitializeComponent();
            Style = (Style) TryFindResource("MyWindowStyle");
        }

        /// <summary>
        /// Public and shaped like an EventHandler, so any close-request event can subscribe it.
        /// </summary>
        public void OnCloseRequest(object sender, EventArgs args)
        {
            Close();
        }
    }
}
