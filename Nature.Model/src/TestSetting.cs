/*
 * Carries per-paper test settings: a paper id, a Status int, an IsInRandomGroup flag and a
 * settings string. The string has no initializer, so it is null until assigned, and nothing here
 * parses it.
 */
namespace Nature.Model
{
    public class TestSetting
    {
        private int _paperid;
        private int _status;
        private bool _isInRandomGroup;
        private string _settings;

        public TestSetting()
        { }
        #region Public_Properties

        public int PaperID
        {
            set { _paperid = value; }
            get { return _paperid; }
        }

        public int Status
        {
            set { _status = value; }
            get { return _status; }
        }

        public bool IsInRandomGroup
        {
            set { _isInRandomGroup = value; }
            get { return _isInRandomGroup; }
        }


        public string settings
        {
            set { _settings = value; }
            get { return _settings; }
        }



        #endregion

    }
}
