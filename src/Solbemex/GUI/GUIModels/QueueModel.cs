using Solbemex.GUI.GUIModels.MVVMHelpers;

namespace Solbemex.GUI.GUIModels
{
    public class QueueModel : BaseViewModel
    {
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
    }
}
