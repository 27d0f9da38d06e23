using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;


namespace Polyglot
{
	/// <summary>
	/// Localized text component.
	/// </summary>
	public abstract class LocalizedTextComponent<T> : MonoBehaviour, ILocalize
		where T : Component
	{
		#region Variables
		[SerializeField]
		[Tooltip("The text component to localize")]
		T text;

		/// <summary>
		/// The key for fetching a localized value.
		/// </summary>
		[SerializeField]
		[Tooltip("The key to localize with")]
		private string key;

		/// <summary>
		/// Setting Key refreshes the text at once. UpdateLayout writes the field directly and
		/// relies on its SetParameters call to do the single refresh.
		/// </summary>
		public string Key
		{
			get
			{
				return this.key;
			}
			set
			{
				this.key = value;
				OnLocalize ();
			}
		}

		/// <summary>
		/// The values that will be placed in defined variables that's inside 
		/// the localized text. This is used to format a localized value with
		/// formatting variables.
		/// </summary>
		private List<object> parameters = new List<object> ();
		#endregion

		#region Property
		/// <summary>
		/// Gets the parameters.
		/// </summary>
		public List<object> Parameters
		{
			// This returns the live list, so callers who change it must trigger OnLocalize
			// themselves.
			get
			{
				return this.parameters;
			}
		}
		#endregion

		#region Abstract methods
		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name="value">Value.</param>
		protected abstract void SetText(T component, string value);
		#endregion

		#region Monobehaviour methods
		/// <summary>
		/// Initializes this instance. This is called in the Reset function.
		/// </summary>
		[UsedImplicitly]
		public void Reset()
		{
			// Set up components
			this.text = GetComponent<T> ();
		}

		/// <summary>
		/// Initializes this instance. This is called in the Start function.
		/// </summary>
		[UsedImplicitly]
		public void Start()
		{
			// Adds a localization event which will be called after changing the language
			Localization.Instance.AddOnLocalizeEvent (this);
		}
		#endregion

		#region ILocalize
		/// <summary>
		/// Localize this instance.
		/// </summary>
		public void OnLocalize()
		{
			// A null or empty key shows empty text without any lookup. Any parameters go through
			// GetFormat as an array in list order; for example, [3, "x"] passes two arguments.
			// With no parameters, the plain Get value is shown.
			if (string.IsNullOrEmpty (this.Key)) {
				SetText (this.text, string.Empty);
			} else if (this.parameters != null && this.parameters.Count > 0) {
				object[] parameters = this.Parameters.ToArray ();
				SetText (this.text, Localization.GetFormat (this.key, parameters));
			} else {
				SetText (this.text, Localization.Get (this.key));
			}
		}

		/// <summary>
		/// Clears the parameters.
		/// </summary>
		public void ClearParameters()
		{
			this.parameters.Clear ();
		}

		/// <summary>
		/// Sets the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void SetParameter(object parameter)
		{
			// Replaces every existing parameter with this single one, then refreshes.
			this.ClearParameters ();
			this.AddParameter (parameter);
			OnLocalize ();
		}

		/// <summary>
		/// Sets all the parameters.
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		public void SetParameters(params object[] parameters)
		{
			this.ClearParameters ();

			// A null array leaves the list empty, so the text falls back to the unformatted Get
			// value.
			if (parameters == null) {
				ClearParameters ();
			} else {
				// Order is kept, so array position i becomes list position i.
				for (int i = 0, iMax = parameters.Length; i < iMax; ++i) {
					object parameter = parameters[i];
					AddParameter (parameter);
				}
			}

			OnLocalize ();
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		public void SetParameters(params float[] parameters)
		{
			this.ClearParameters ();

			if (parameters == null) {
				ClearParameters ();
			} else {
				// Floats are boxed to object as they are added.
				for (int i = 0, iMax = parameters.Length; i < iMax; ++i) {
					float parameter = parameters[i];
					AddParameter (parameter);
				}
			}
			
			OnLocalize ();
		}

		/// <summary>
		/// Sets the parameters.
		/// </summary>
		/// <param name="parameters">Parameters.</param>
		public void SetParameters(params int[] parameters)
		{
			this.ClearParameters ();

			if (parameters == null) {
				ClearParameters ();
			} else {
				for (int i = 0, iMax = parameters.Length; i < iMax; ++i) {
					int parameter = parameters[i];
					AddParameter (parameter);
				}
			}
			
			OnLocalize ();
		}

		/// <summary>
		/// Changes the key and parameters together with one refresh, because the field is written
		/// instead of the Key setter.
		/// </summary>
		public void UpdateLayout (string localizedKey, params float[] parameters)
		{
			this.key = localizedKey;
			SetParameters (parameters);
		}

		public void UpdateLayout (string localizedKey, params int[] parameters)
		{
			this.key = localizedKey;
			SetParameters (parameters);
		}

		public void UpdateLayout(string localizedKey, params object[] parameters)
		{
			this.key = localizedKey;
			SetParameters (parameters);
		}

		/// <summary>
		/// Adds the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void AddParameter(object parameter)
		{
			// Adding does not refresh; call OnLocalize or a Set method afterwards for the change
			// to show.
			this.Parameters.Add (parameter);
		}

		/// <summary>
		/// Adds the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void AddParameter(int parameter)
		{
			this.AddParameter ((object)parameter);
		}

		/// <summary>
		/// Sets the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void SetParameter(int parameter)
		{
			SetParameter((object)parameter);
		}

		/// <summary>
		/// Adds the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void AddParameter(float parameter)
		{
			this.AddParameter ((object)parameter);
		}

		/// <summary>
		/// Adds the parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void AddParameter(string parameter)
		{
			this.AddParameter ((object)parameter);
		}
		#endregion
	}
}
