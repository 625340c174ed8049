/*
 * Sets a label's text to WrapText with hyphenated breaks at marked points. WrapSign marks where a
 * word may break, TestLabel is a separate label used only for measuring, and WidthConstraint is
 * the line width. The work runs once, on the first size change, and only when some single word is
 * wider than the constraint. In that case every marker is removed, and a hyphen is put in at each
 * marker that falls at a line break with no later space on that line.
 */
using System;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class WrapRuleLabel : Label
    {
        public static readonly BindableProperty WrapSignProperty =
            BindableProperty.Create(nameof(WrapSign), typeof(string), typeof(WrapRuleLabel), default(string));
        public string WrapSign
        {
            get { return (string)GetValue(WrapSignProperty); }
            set { SetValue(WrapSignProperty, value); }
        }

        public static readonly BindableProperty WrapTextProperty =
            BindableProperty.Create(nameof(WrapText), typeof(string), typeof(WrapRuleLabel), default(string));
        public string WrapText
        {
            get { return (string)GetValue(WrapTextProperty); }
            set { SetValue(WrapTextProperty, value); }
        }

        /// <summary>
        /// Defaults to -1.0. It is read only once, at the first size change, so later changes have
        /// no effect.
        /// </summary>
        public static readonly BindableProperty WidthConstraintProperty =
            BindableProperty.Create(nameof(WidthConstraint), typeof(double), typeof(WrapRuleLabel), -1.0);
        public double WidthConstraint
        {
            get { return (double)GetValue(WidthConstraintProperty); }
            set { SetValue(WidthConstraintProperty, value); }
        }

        /// <summary>
        /// Must be non-null by the first size change when WrapText is set, because its font and
        /// text are assigned without a check.
        /// </summary>
        public static readonly BindableProperty TestLabelProperty =
            BindableProperty.Create(nameof(TestLabel), typeof(Label), typeof(WrapRuleLabel), default(Label));
        public Label TestLabel
        {
            get { return (Label)GetValue(TestLabelProperty); }
            set { SetValue(TestLabelProperty, value); }
        }

        public WrapRuleLabel()
        {
            SizeChanged += WrapRuleLabel_SizeChanged;
        }

        private void WrapRuleLabel_SizeChanged(object sender, EventArgs e)
        {
            // Unsubscribed first so the work runs once; setting Text below may change the size
            // again and would otherwise re-enter this handler.
            SizeChanged -= WrapRuleLabel_SizeChanged;

            if (WrapText == null) return;

            double widthConstraint = WidthConstraint;
            string wrapSign = this.WrapSign;
            string wrapText = this.WrapText;

            string newText = string.Empty;
            TestLabel.FontFamily = this.FontFamily;
            TestLabel.FontSize = this.FontSize;


            // Measuring uses the text without markers, since markers are never shown.
            string testLabelText = wrapText.Replace(wrapSign, string.Empty);
            string[] testLabelWords = testLabelText.Split(" ");
            bool isExceededConstraint = false;

            // A word wider than the constraint is what makes marker breaks necessary; without one,
            // the label's normal word wrap is left alone.
            foreach (string testLabelWord in testLabelWords)
            {
                TestLabel.Text = testLabelWord;
                SizeRequest size = TestLabel.Measure(double.PositiveInfinity, double.PositiveInfinity);
                if (size.Request.Width > widthConstraint)
                {
                    isExceededConstraint = true;
                }
            }

            TestLabel.Text = testLabelText;
            SizeRequest labelSize = TestLabel.Measure(double.PositiveInfinity, double.PositiveInfinity);
            // Both a too-wide word and a too-wide whole text are required; otherwise Text is left
            // untouched.
            if (!(isExceededConstraint && labelSize.Request.Width > widthConstraint)) return;

            // Estimated characters per line from the average character width: a 100-unit
            // constraint and a 30-character text measuring 200 units give floor(100 × 30 / 200) =
            // 15.
            int textLabelCountLimit = (int)Math.Floor(widthConstraint * testLabelText.Length / labelSize.Request.Width);
            int currentSpacePos = -1;
            int currentSignPos = -1;
            for (int i = 0; i < wrapText.Length; i++)
            {
                string currentChar = wrapText[i].ToString();

                // Markers are never copied to newText; only the place they would have taken is
                // kept, for a possible hyphen.
                if (currentChar == wrapSign)
                {
                    currentSignPos = newText.Length;
                    continue;
                }

                // Recorded before the space is appended, so the value equals the space's index in
                // newText.
                if (currentChar == " ")
                {
                    currentSpacePos = newText.Length;
                }

                // True just before appending the character that ends a line: with a limit of 15,
                // when newText holds 14, 29, 44 … characters.
                if (newText.Length != 0 && (newText.Length + 1) % textLabelCountLimit == 0)
                {
                    // newText.Length + 1 - limit is where the current line starts. The hyphen goes
                    // in only if no space has been seen since that start, or the last space came
                    // before the marker.
                    if (currentSignPos >= 0 && (currentSpacePos < newText.Length + 1 - textLabelCountLimit || currentSpacePos < currentSignPos))
                    {
                        // currentSignPos is an index into newText, so the hyphen lands exactly
                        // where the wrap sign was dropped. Each sign breaks one line only.
                        newText = newText.Insert(currentSignPos, "-");
                        currentSignPos = -1;
                    }
                }

                newText += wrapText[i].ToString();
            }

            // Written through base.Text, so the computed breaks replace whatever Text held.
            base.Text = newText;
        }
    }
}
