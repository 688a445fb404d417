/*
 * A window whose XAML binds to itself and reaches the queue status model through Model.
 */
using Solbemex.GUI.GUIModels;
using System.Windows;
using System.Windows.Controls;

namespace Solbemex.GUI
{
    public partial class QueueStatusWindow : Window
    {
        public QueuesStatusModel Model { get; private set; }

        public QueueStatusWindow(QueuesStatusModel model)
        {
            InitializeComponent();

            Model = model;
            // Model is assigned first, so the first binding pass already finds it.
            DataContext = this;
        }
    }
}
