/*
 * Describes the design of a test paper: its subject, type, weights, scoring thresholds, time
 * allowance, usage dates and template flags. Every value is stored as set with no checks, so rules
 * such as PassingScore not exceeding Score, or DateStarted coming before Dateended, are left to
 * the code that fills them.
 */
using System;

namespace Nature.Model
{
	public class PAPERDESIGN
	{
        public PAPERDESIGN()
        {

        }
        /// <summary>
        /// DateStarted, Dateended and DateUsed are nullable and start null, so a design that was
        /// never started, ended or used can be told apart from one that has a real date.
        /// </summary>
        public DateTime? DateStarted
		{
			get { return dateStarted;  }
			set { dateStarted = value; }
		}
        public DateTime? Dateended
		{
            get { return dateEnded; }
            set { dateEnded = value; }
		}
        public DateTime? DateUsed
        {
            get { return dateUsed; }
            set { dateUsed = value; }
        }
        public int PaperDesignID
		{
			get { return paperDesignID;  }
			set { paperDesignID = value; }
		}
		/// <summary>
		/// Holds a SUBJECT object reference rather than an id, and it starts null until assigned.
		/// </summary>
		public SUBJECT Subject
		{
			get { return subject;  }
			set { subject = value; }
		}
		public int PaperType
		{
			get { return paperType;  }
			set { paperType = value; }
		}
		public float Weight
		{
			get { return weight;  }
			set { weight = value; }
		}
		public float Score
		{
			get { return score;  }
			set { score = value; }
		}
		public int TimeAllocated
		{
			get { return timeAllocated;  }
			set { timeAllocated = value; }
		}
		public float PassingScore
		{
			get { return passingScore;  }
			set { passingScore = value; }
		}
		/// <summary>
		/// Nullable like the other optional dates, so null means no value has been set.
		/// </summary>
		public DateTime? LockProblemstodate
		{
			get { return lockProblemstodate;  }
			set { lockProblemstodate = value; }
		}
		public string ContentsUsed
		{
			get { return contentsUsed;  }
			set { contentsUsed = value; }
		}
		public string RulesUsed
		{
			get { return rulesUsed;  }
			set { rulesUsed = value; }
		}
		public string Name
		{
			get { return name;  }
			set { name = value; }
		}
		public string Description
		{
			get { return description;  }
			set { description = value; }
		}
		public DateTime? DatePublish
		{
			get { return datePublish;  }
			set { datePublish = value; }
		}
		/// <summary>
		/// Template defaults to false, and Templatedescription starts as string.Empty whether or
		/// not Template is set.
		/// </summary>
		public bool Template
		{
			get { return template;  }
			set { template = value; }
		}
		public string Templatedescription
		{
			get { return templatedescription;  }
			set { templatedescription = value; }
		}
		public DateTime LastUpdated
		{
			get { return lastUpdated;  }
			set { lastUpdated = value; }
		}

		private int paperDesignID;
		private SUBJECT subject;
		private int paperType;
		private float weight ;
		private float score ;
		private int timeAllocated ;
		private float passingScore ;
		private DateTime?lockProblemstodate ;
		private string contentsUsed = string.Empty;
		private string rulesUsed = string.Empty;
        
		private string name = string.Empty;
        
		private string description = string.Empty;
        
        private DateTime? datePublish = null ;
        
        private bool template ;
        
		private string templatedescription = string.Empty;
        
		/// <summary>
		/// lastUpdated is the only non-nullable DateTime here, so it reads as DateTime.MinValue
		/// until set, whereas the other dates read as null.
		/// </summary>
		private DateTime lastUpdated;
        private DateTime? dateUsed;
        private DateTime? dateStarted;
        private DateTime? dateEnded;
	}
}
