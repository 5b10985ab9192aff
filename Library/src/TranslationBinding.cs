#region Using Directives

using System.Windows.Forms;
using Library;

#endregion

namespace Library
{
	/// <summary>
	/// Data holder naming where a translated string goes and which key and namespace supply it. No
	/// lookup happens here.
	/// </summary>
	public class TranslationBinding
	{
		#region Private

		/// <summary>
		/// Typed as object, so any instance can be stored, not only a Control. The string fields
		/// start empty rather than null.
		/// </summary>
		private object targetObject;
		private string propertyName = "";
		private string key = "";
        private string nameSpace = "";

		#endregion

		#region Public

		public TranslationBinding()
		{
		}
		
		#endregion

		#region Properties
		
		/// <summary>
		/// TargetObject is normaly the name of the parent Control
		/// </summary>
		public object TargetObject
		{
			get { return targetObject; }
			set { targetObject = value; }
		}

		/// <summary>
		/// PropertyName normaly the items "Text" or "Header"
		/// </summary>
		public string PropertyName 
        {
			get { return propertyName; }
			set { propertyName = value; }
		}

		/// <summary>
		/// Key is the key of the Translation
		/// </summary>
		public string Key 
        {
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// Namespace is the first directory where the engine will look for the translation
		/// </summary>
        public string Namespace
        {
            get { return nameSpace; }
            set { nameSpace = value; }
        }

		#endregion

	}
}
