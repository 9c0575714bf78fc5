/*
 * Restricts an EditBox to numeric input and clamps the value between Minimum and Maximum. Input is
 * either whole numbers or decimals with a '.' separator, whose digit counts DoubleFormat limits.
 * OnAttached wires three handlers: PreviewTextInput drops keystrokes before they reach the text,
 * TextChanged re-checks the whole text after any change and either clamps it or restores
 * _lastText, and PreviewLostKeyboardFocus fills an empty field with Minimum. IntPartLength and
 * FractionalPartLength re-parse DoubleFormat on every read and feed both the keystroke and text
 * checks. The input handler and MaxLength are chosen once at attach time, so later changes to
 * IsInt or Maximum do not rewire them.
 */
using CustomElements.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Text.RegularExpressions;

namespace CustomElements.Behaviors.Restriction
{
	public class TextBoxNumberBehavior : Behavior<EditBox>
	{
        /// <summary>
        /// Both patterns match any character that is not a digit or whitespace, and DoubleRegex
        /// also allows '.', so a match means the typed text is rejected.
        /// </summary>
        private static readonly Regex IntRegex = new Regex("[^0-9\\s]");
        private static readonly Regex DoubleRegex = new Regex("[^0-9.\\s]");

        #region - Parametry -

        /// <summary>
		/// Okresla czy kontrolka moze przyjmowac tylko liczby calkowite (Int32)
		/// </summary>
		public bool IsInt
		{
			get { return (bool)GetValue(IsIntProperty); }
			set { SetValue(IsIntProperty, value); }
		}

		/// <summary>
		/// Poprawnym formatem jest zapis carki ("7.2"), gdzie liczba 7 oznacza calkowita dlugosc liczby, a 2 jest dlugoscia czesci ulamkowej.
		/// (Format keczy byc taki sam jak w metodzie ToString() dla wartosci Double)
		/// </summary>
		public string DoubleFormat
		{
			get { return (string)GetValue(DoubleFormatProperty); }
			set { SetValue(DoubleFormatProperty, value); }
		}

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}
		#endregion

		#region - Dependency Properties -

		public static readonly DependencyProperty IsIntProperty
			= DependencyProperty.Register(
			"IsInt",
			typeof(bool),
			typeof(TextBoxNumberBehavior));

		/// <summary>
		/// The default "7.2" means 7 digits in total, of which 2 are fractional.
		/// </summary>
		public static readonly DependencyProperty DoubleFormatProperty
			= DependencyProperty.Register(
			"DoubleFormat",
			typeof(string),
			typeof(TextBoxNumberBehavior),
			new PropertyMetadata("7.2"));

		/// <summary>
		/// Minimum defaults to 0. It is the lower clamp, and it is also the text written into an
		/// empty field on focus loss, truncated to an integer there.
		/// </summary>
		public static readonly DependencyProperty MinimumProperty
			= DependencyProperty.Register(
			"Minimum",
			typeof(double),
			typeof(TextBoxNumberBehavior),
			new PropertyMetadata(0.0));

		/// <summary>
		/// Maximum defaults to 0. Zero or less disables both the MaxLength setting and the upper
		/// clamp, because every use tests Maximum &gt; 0.
		/// </summary>
		public static readonly DependencyProperty MaximumProperty
			 = DependencyProperty.Register(
			 "Maximum",
			 typeof(double),
			 typeof(TextBoxNumberBehavior),
			 new PropertyMetadata(0.0));
		#endregion

		#region - Wlasciwosci -
		/// <summary>
		/// Last text the TextChanged handler accepted. It is written back when a new text fails the
		/// checks, and it starts as null.
		/// </summary>
		private string _lastText;
		#endregion

		#region - Automatyczne Wlasciwosci -
		/// <summary>
		/// Total length minus fraction length, so "7.2" gives 7 - 2 = 5 integer digits.
		/// DoubleFormat must contain '.' with integers on both sides, or the indexing and int.Parse
		/// throw.
		/// </summary>
		private int IntPartLength
		{
			get
			{
				var array = DoubleFormat.Split(new string[] { "." }, StringSplitOptions.None);

				int count = int.Parse(array[0]);
				int fractionalPartLength = int.Parse(array[1]);

				return count - fractionalPartLength;
			}
		}

		private int FractionalPartLength
		{
			get
			{
				var array = DoubleFormat.Split(new string[] { "." }, StringSplitOptions.None);

				return int.Parse(array[1]);
			}
		}
		#endregion

		#region - Metoda: OnAttached -
		protected override void OnAttached()
		{
			base.OnAttached();

			// MaxLength is the digit count of Maximum's integer part, plus the fraction digits and
			// separator for decimals. Maximum 1000 gives 4, or 4 + 2 + 1 = 7 with "7.2".
			if (Maximum > 0)
			{
				string maxLengthString = $"{(Int32)Maximum}";
				AssociatedObject.MaxLength = maxLengthString.Length;
				if (!IsInt)
				{
					//Dodajemy ilosc znakow czesci dziesietnej
					AssociatedObject.MaxLength += FractionalPartLength + 1;
				}
			}


			AssociatedObject.TextChanged += (sender, e) =>
			{
			    var field = AssociatedObject.InnerTextBox;
                if (field == null) return;

				string text = field.Text;

				// Empty text is accepted and remembered, so the user can clear the field.
				if (String.IsNullOrEmpty(text))
				{
					_lastText = text;
					return;
				}

				bool isText;

				if (IsInt)
				{
					int v;
					// Text that is not an integer leaves isText false, so the final block restores
					// _lastText.
					isText = int.TryParse(text, out v);

					if (isText)
					{
						try
						{
						    var tv = int.Parse(text);
							// Out-of-range integers are replaced by the bound. With Minimum 10 the
							// text "5" becomes "10", and with Maximum 100 the text "250" becomes
							// "100".
							if (tv < Minimum)
							{
								text = $"{(Int32)Minimum}";
							}
							else if (Maximum > 0 && tv > Maximum)
							{
								text = $"{(Int32)Maximum}";
							}
						}
						catch
						{
							text = $"{(Int32)Minimum}";
						}
					}
				}
				else
				{
					double v;
					isText = Double.TryParse(text, out v);

					if (isText)
					{
						// Splitting on '.' checks the digit budget. With "7.2", "12345.67" passes,
						// while "123456" and "1.234" fail and are reverted.
						var textParts = text.Split(new string[] { "." }, StringSplitOptions.None);

						//Sprawdzamy czy dlugosc czesci calkowitej i dziesietnej jest mozliwa
						if (textParts.Length == 1)
						{
							isText = text.Length <= IntPartLength;
						}
						else
						{
							isText = textParts[0].Length <= IntPartLength;
							isText &= textParts[1].Length <= FractionalPartLength;
						}

						if (isText)
						{
							try
							{
							    var tv = Double.Parse(text);
								if (tv < Minimum)
								{
									v = Minimum;
									// The bound is formatted with FractionalPartLength decimals,
									// which is "F2" for "7.2".
									text = v.ToString($"F{FractionalPartLength}");
								}
								else if (Maximum > 0 && tv > Maximum)
								{
									v = Maximum;
									text = v.ToString($"F{FractionalPartLength}");
								}
							}
							catch
							{
								v = Minimum;
								text = v.ToString($"F{FractionalPartLength}");
							}
						}
					}
				}

				if (isText)
				{
					_lastText = text;
					// Writes back only when clamping changed the text, and then moves the caret to
					// the end of the new text.
					if (field.Text != text)
					{
						field.Text = text;
						field.CaretIndex = text.Length;
					}
				}
				else
				{
					//Powrot do wartosci poprzedniej
					field.Text = _lastText;
				}
			};

            // The handler is chosen once here from the IsInt value at attach time.
            if (IsInt)
            {
                AssociatedObject.PreviewTextInput += (sender, e) =>
                {
                    if (IntRegex.IsMatch(e.Text))
                        e.Handled = true;
                };
            }
            else
            {
                AssociatedObject.PreviewTextInput += DoubleTextBoxOnPreviewTextInput;
            }

			// An empty field gets Minimum truncated to an integer on losing focus, even in decimal
			// mode.
			AssociatedObject.PreviewLostKeyboardFocus += (sender, e) =>
			{
			    var field = AssociatedObject.InnerTextBox;
                if (field == null) return;

				if (!String.IsNullOrEmpty(field.Text)) return;

				field.Text = $"{(Int32)Minimum}";
			};
		}
		#endregion

		#region - Slots -
		/// <summary>
		/// Predicts whether a typed character would keep the text within the IntPartLength and
		/// FractionalPartLength budget, and sets e.Handled to drop it if not. TextChanged still
		/// checks the final text.
		/// </summary>
		private void DoubleTextBoxOnPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
            var field = e.Source as EditBox;
            if (field == null) return;

            // Nie Dozwolone
            string addedText = e.Text;
            e.Handled = DoubleRegex.IsMatch(addedText);

            // Jesli nie to nastepne
            if (e.Handled) return;



            bool isSeparer = (addedText == ".");

            var text = field.Text;

			// Czy wpisywana wartosc jest rozdzielaczem i czy tekst zawiera juz ten znak
			bool containsSeparer = text.Contains(".");

			//lub Dlugosc czesci calkowitej
			int IntLength = IntPartLength;

			//lub Dlugosc czesci dziesietnej
			int FractLength = FractionalPartLength;

		    var textBox = AssociatedObject.InnerTextBox;
		    if (textBox == null) return;

            // With a selection, the typed text replaces it, so the check runs on the predicted
            // result. In "12.34" with "34" selected, typing "5" yields "12.5", which fits "7.2". A
            // '.' is refused when one already exists outside the selection.
            if (!String.IsNullOrEmpty(textBox.SelectedText))
            {
                // Nie mozemy dodac wiecej niz jeden raz rozdzielacz
                if (isSeparer && containsSeparer && !textBox.SelectedText.Contains("."))
                {
                    e.Handled = true;
                    return;
                }

                string newText = text
                        .Remove(textBox.SelectionStart, textBox.SelectionLength)
                        .Insert(textBox.SelectionStart, addedText);


                var newTextArray = newText.Split(new string[] { "." }, StringSplitOptions.None);
                    if (newTextArray.Length == 1)
                    {
                        e.Handled = (newText.Length > IntLength);
                    }
                    else
                    {
                        e.Handled = (newTextArray[0].Length > IntLength || newTextArray[1].Length > FractLength);
                    }

                return;
            }
             

            // Nie mozemy dodac wiecej niz jeden raz rozdzielacz
            if (isSeparer && (containsSeparer))
            {
                e.Handled = true;
                return;
            }


            //Aktualna pozycja kursora (numer znaku)
            int CaretIndex = textBox.CaretIndex;
            

			// A '.' is refused when it would leave more than IntLength digits before it or more
			// than FractLength after it. In "12345" with limits 5 and 2, a '.' at caret 3 leaves 2
			// digits after it and is accepted, while one at caret 0 leaves 5 and is refused.
			if (isSeparer)
			{
				//Jezeli znak przecinka jest dodany na poczatku lub dodawane jest za duzo znakow po przecinka to ignorujemy je
				e.Handled = (CaretIndex > IntLength || (text.Length - CaretIndex) > FractLength);

				return;
			}

			// With no separator yet, a character is refused once the text reaches IntLength, such
			// as a sixth digit after "12345".
			if (!containsSeparer)
			{
				e.Handled = text.Length >= IntLength;

				return;
			}

			int separerIndex = text.IndexOf(".", StringComparison.Ordinal);

			// A caret at or before the separator means the character goes into the integer part,
			// checked against IntLength. Otherwise the fraction part is checked against
			// FractLength.
			bool isPartOfInt = CaretIndex <= separerIndex;

			var textArray = text.Split(new string[] { "." }, StringSplitOptions.None);

			if (isPartOfInt)
			{
				e.Handled = textArray[0].Length == IntLength;

				return;
			}

			e.Handled = textArray[1].Length == FractLength;
		}
		#endregion
	}
}
