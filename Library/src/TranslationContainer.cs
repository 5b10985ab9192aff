/*
 * Collects translation bindings for one namespace, each tying a property of a target object to a
 * translation key, and hands them to the engine's TranslationManager. RegisterSession adds the
 * container to the manager's sessions, and Translate asks the manager to apply the bindings; both
 * need Engine.Instance to be set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Reflection;

namespace Library
{
	public class TranslationContainer
	{
		private List<TranslationBinding> bindings = new List<TranslationBinding>();
		private string translationNamespace = "";
    	public List<TranslationBinding> Bindings {
    		get { return bindings; }
    		set { bindings = value; }
    	}

    	public string TranslationNamespace {
    		get { return translationNamespace; }
    		set { translationNamespace = value; }
    	}

		public TranslationContainer(string Namespace)
		{
			this.translationNamespace = Namespace;
		}
		
		public void RegisterSession()
		{
			Engine.Instance.TranslationManager.Sessions.Add(this);
		}
		
		public void Translate()
		{
			Engine.Instance.TranslationManager.Translate(this);
 		}
		
		public TranslationBinding AddBinding(object TargetObject)
		{
			return AddBinding(TargetObject,"Text",this.translationNamespace);
		}
		
		public TranslationBinding AddBinding(object TargetObject,string Property)
		{
			return AddBinding(TargetObject,Property,this.translationNamespace);
		}
		
		/// <summary>
		/// This overload takes the key explicitly instead of reading it from the property.
		/// </summary>
		public TranslationBinding AddBinding(object TargetObject,string Property,string Namespace,string Key)
		{
			try {
				TranslationBinding tb = new TranslationBinding();
				tb.TargetObject = TargetObject;
				tb.PropertyName = Property;
				tb.Key = Key;
				tb.Namespace = Namespace;
			
				this.bindings.Add(tb);
				return tb;
			} catch(Exception e) {
				Console.WriteLine("[AddBindung] " + e.Message);
			}
			return null;
		}
		
		public TranslationBinding AddBinding(object TargetObject,string Property,string Namespace)
		{	
			// The property's current value becomes the key, so a button whose Text is "Save" gets
			// the key "Save". A missing public property leaves pi null, and a non-string value
			// fails the cast; both cases throw.
			Type t = TargetObject.GetType();
			PropertyInfo pi = t.GetProperty(Property);
			
			TranslationBinding tb = new TranslationBinding();
			tb.TargetObject = TargetObject;
			tb.PropertyName = Property;
			tb.Key = (string)pi.GetValue(TargetObject,null);
			tb.Namespace = Namespace;
			
			this.bindings.Add(tb);
			return tb;
		}
		
		public string GetString(string key)
		{
			return Engine.Instance.TranslationManager.GetString(this.translationNamespace,key);
		}
    }
}
