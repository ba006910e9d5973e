using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class LocalizationSanityChecker
{
    private struct UserRegex
    {
        public Regex rgx;
        public string warningMessage;

        public UserRegex(Regex rgx, string warningMessage)
        {
            this.rgx = rgx;
            this.warningMessage = warningMessage;
        }
    }

    private static Regex validRichTextTagsRgx;
    private static Regex allTagMatchRgx;

    private static List<UserRegex> userDefinedRules = new List<UserRegex>();

    /// <summary>
    /// Both regexes are built once. Only the first regex is checked to guard against rebuilding.
    /// </summary>
    public static void LazyInit()
    {
        if (validRichTextTagsRgx == null)
        {
            // matches all valid TMPro unity rich text tags
            validRichTextTagsRgx = new Regex(
                @"<\/?[ibsu]>|" + // matches opening and closing bold, italic, size, or underline font style
                @"<\/?((sprite name="".*?"")" + // match sprite lookup names (e.g. <sprite name="Icon_Stop_Colour"> ),
                @"|(sprite name="".*?"" color=.*?)" + // match sprite lookup names with specified color(e.g. <sprite name="Icon_Stop_Colour" color=#000000FF> ),
                @"|(width(=.*?%)?)" + // match width tags (e.g. <width=50%> and </width> )
                @"|(voffset(=(.*?)em)?)" + // match voffset tags (e.g. <voffset=0.1em> and </voffset> )
                @"|(sup)|(sub)" + // match sub and sup (superscript and subscript, e.g. <sub>temperature</sub>c)
                @"|(style(="".*?"")?)" + // match named styles (e.g. <style="MyStyle">)
                @"|(sprite=\d*)" + // match sprite lookups by index (e.g. <sprite=4> ),
                @"|(sprite index=\d*?)" + // another sprite lookup type, in verbose form
                @"|(space(=\d*em)?)" + // match space tags (e.g. <space=10em> and </space>)
                @"|(size(=\d*%)?)" + // match size tags (e.g. <size=150%> and </size>)
                @"|(pos(=\d*%)?)" + // match pos tags (e.g. <pos=50%> and </pos>)
                @"|(nobr)" + // match nobr tag (no beginning or closing tag)
                @"|(noparse)" + // match noparse tag (no beginning or closing tags)
                @"|(mspace(=(.*?)em)?)" + // match mspace tag (e.g. <mspace=2em>)
                @"|(mark(=.*?)?)" + // match marks/highlights tags
                @"|(margin(=(.*?)em)?)" + // match margin tags (e.g. <margin=0.5em>)
                @"|(lowercase|uppercase|smallcaps)" + // match font case tags (lowercase/uppercase is not used often, but smallcaps is)
                @"|(link(="".*?"")?)" + // match link tags <link="example_link"> example_link <\link>
                @"|(line-indent(=(.*?)%)?)" + // match line-indent tags (e.g. <line-indent=50%> )
                @"|(line-height(=(.*?)%)?)" + // match line-height tag (e.g. <line-height=50%>)
                @"|(indent(=(.*?)%)?)" + // match indent tags (e.g. <indent=50%>)
                @"|(font(="".*?"")?)" + // match font tag (e.g. <font="ExampleFontAsset.asset">)
                @"|(cspace(=(.*?)em)?)" + // match cspace tags (e.g. <cspace=0.5em> and </cspace>)
                @"|(color(="".*?"")?)" + // match named color tags (e.g. <color="blue"> and </color>)
                @"|(color=#.*?)" + // match bespoke color tags (e.g. <color=#FFFFFF> and </color>)
                @"|(#[a-fA-F0-9]+)" + // match old-style hex color tags (This implementation does not restrict to 6 or 8 digit hex -
                                      // allowing other errors to be caught instead)
                @"|(alpha(=.*?)?)" + // match alpha tag (e.g. <alpha=50%>)
                @"|(align(=""\w+"")?)" + // match align tag (e.g. <align="center">)
                @")>", RegexOptions.Compiled);

            // matches any <xxx> tags
            allTagMatchRgx = new Regex("<.*?>", RegexOptions.Compiled);
        }
    }

    public static void SanityCheckLocalizationData(string text)
    {
        LocalizationSanityChecker.LazyInit();

        MatchCollection validMatches = LocalizationSanityChecker.validRichTextTagsRgx.Matches(text);
        MatchCollection allMatches = LocalizationSanityChecker.allTagMatchRgx.Matches(text);

        var validMatchesStr = validMatches.Cast<Match>().Select(match => match.Value).ToList();
        var allMatchesStr = allMatches.Cast<Match>().Select(match => match.Value).ToList();

        // List.Remove takes one occurrence per valid match, so repeated tags cancel out one by
        // one. What is left failed the whitelist.
        foreach (var validStr in validMatchesStr)
        {
            allMatchesStr.Remove(validStr);
        }

        foreach (var failMatch in allMatchesStr)
        {
            Debug.LogError("Suspicious rich-text tag failed sanity check: " + failMatch + " [from data: " + text + "]");
        }

        // Every match of a custom rule logs an error.
        foreach (var rgx in userDefinedRules)
        {
            var matches = rgx.rgx.Matches(text);
            var matchesStr = matches.Cast<Match>().Select(match => match.Value).ToList();
            foreach (var match in matchesStr)
            {
                Debug.LogError(rgx.warningMessage + ": " + match + "(from localization [" + text + "])");
            }
        }
    }

    /// <summary>
    /// Rules build up for the lifetime of the app. Adding the same rule twice logs each match
    /// twice.
    /// </summary>
    public static void AddCustomValidationRegex(Regex rgx, string warningMessage)
    {
        userDefinedRules.Add(new UserRegex(rgx, warningMessage));
    }
}
