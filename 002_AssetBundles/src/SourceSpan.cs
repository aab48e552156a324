/*
 * Records a stretch of text as a start and an end (line, column) pair plus a HasValue flag, and
 * answers yes/no questions about where a caller's (line, column) position falls against that start
 * or that end. Every query first checks HasValue and returns a fixed answer, true or false
 * depending on the method, when the span is unset. Otherwise it compares lines first and looks at
 * columns only when the lines are equal, so positions are ordered line first and column second.
 * The queries only read the fields, so they can be called in any number and in any order. Callers
 * fill the public fields directly.
 */
using UnityEngine;

/// <summary>
/// A plain mutable reference type with no constructor logic. Callers holding the same instance see
/// each other's field writes, and no query ever writes a field.
/// </summary>
public class SourceSpan
{
    /// <summary>
    /// Gates every query. While false, the line and column fields are ignored. It defaults to
    /// false, so a new instance reports the unset answer from every method until a caller sets it
    /// to true.
    /// </summary>
    public bool HasValue;
    public int StartLine = -1;
    public int EndLine = -1;
    /// <summary>
    /// EndColumn has no initializer, so it starts at 0, unlike the other three positions. It is
    /// read only when EndLine equals the given line.
    /// </summary>
    public int EndColumn;
    /// <summary>
    /// Compared against column only when StartLine equals line. The comparison is strict less-than,
    /// so an equal column counts as "not less".
    /// </summary>
    public int StartColumn = -1;

    /// <summary>
    /// True only for a set span whose start is on the given line at or right of column. For start
    /// (4, 7), positions (4, 5) and (4, 7) give true, while (4, 9) or any other line gives false.
    /// The StartLine &gt; line guard returns before the column test.
    /// </summary>
    public bool StartMatchesPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives true. For a set span, a start on a later line gives false, and a start on an
    /// earlier line gives true. On the same line the result is StartColumn &gt;= column. So start
    /// (4, 7) against (4, 9) is false, and against (5, 0) is true.
    /// </summary>
    public bool StartDiffersFromPosition(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// True when the set start lies strictly before the position in line-then-column order. Start
    /// (4, 7) gives true for (4, 8) and (5, 0), but false for (4, 7) itself and for (3, 9). Unset
    /// gives false.
    /// </summary>
    public bool StartAtOrBeforePosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Uses the same ordering test as StartAtOrBeforePosition, but an unset span gives true.
    /// </summary>
    public bool StartAtOrBeforePositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// A set start on any line other than the given one gives true, because both the StartLine &gt;
    /// line guard and the StartLine != line term return true. On the same line the result is
    /// StartColumn &lt; column. Unset gives false.
    /// </summary>
    public bool StartLineAfterOrAtOrBefore(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Unset gives true. A set span gives false only when EndLine &lt; line. For an end on the
    /// given line or later, the final expression always evaluates to true, so columns never change
    /// the result.
    /// </summary>
    public bool EndNotBeforePositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// For a set span, true when the end is at or after the position. End (6, 3) gives true for (6,
    /// 3) and (5, 10), and false for (6, 4) or (7, 0). Unset gives true.
    /// </summary>
    public bool EndNotBeforePosition(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Returns false only for a set end on the given line left of column, such as end (6, 3)
    /// against (6, 4). Unset spans, earlier end lines and later end lines all give true.
    /// </summary>
    public bool EndBeforePositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// For a set span, a start on a later or earlier line gives true. On the same line the result
    /// is StartColumn &gt;= column, so start (4, 7) against (4, 9) is the only kind of case that
    /// gives false. Unset gives false.
    /// </summary>
    public bool StartOffsetFromPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Applies the StartMatchesPosition test, but an unset span gives true.
    /// </summary>
    public bool StartEqualsPositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionOrUnset.
    /// </summary>
    public bool EndWithinPositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// True when unset or when the end lies strictly before the position. End (6, 3) gives true for
    /// (6, 4) and (7, 0), and false for (6, 3) and (5, 9).
    /// </summary>
    public bool EndBeforePositionStrictOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartOffsetFromPosition.
    /// </summary>
    public bool StartLineAfterOffset(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Unset, or a start on a later line, gives true. On the same line the result is StartColumn
    /// &lt; column. A start on an earlier line gives false.
    /// </summary>
    public bool StartAtOrAfterOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as StartAtOrAfterOrUnset.
    /// </summary>
    public bool StartAfterPositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as StartEqualsPositionOrUnset.
    /// </summary>
    public bool StartMatchesPositionOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives true. A set span always gives false: EndLine &lt; line returns false, and the
    /// final expression ends in &amp;&amp; false.
    /// </summary>
    public bool EndBeforeUnsetAfterLine(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// True when set and the start is at or after the position. Start (4, 7) gives true for (3, 20)
    /// and (4, 7), and false for (4, 8) and (5, 0).
    /// </summary>
    public bool StartLineAfterOrMatches(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives true. A set span gives false only when the start is on the given line strictly
    /// left of column.
    /// </summary>
    public bool StartLineAfterOrDiffersOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives true. For a set span the result is just EndLine &lt; line, and columns never
    /// change it.
    /// </summary>
    public bool EndBeforeLineAlwaysUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    public bool StartLineAfterOrDiffers(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// For a set span, true when the end is at or after the position, with the same table as
    /// EndNotBeforePosition. Unset gives false.
    /// </summary>
    public bool EndAfterPositionExclusive(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartAtOrBeforePositionOrUnset.
    /// </summary>
    public bool StartBeforeOrDiffersOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionOrUnset.
    /// </summary>
    public bool EndAfterPositionOrUnsetStrict(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Unset gives true. Every set span gives false, whatever the position.
    /// </summary>
    public bool EndBeforeOrUnsetNoMatch(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndAfterPositionExclusive.
    /// </summary>
    public bool EndNotBeforeStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineAlwaysUnset.
    /// </summary>
    public bool EndBeforeLineOrUnsetAlways(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Set spans follow StartDiffersFromPosition: an earlier start line, or the same line with
    /// StartColumn &gt;= column, gives true. Unset gives false here.
    /// </summary>
    public bool StartNotBeforeOrEqual(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives true. A set span gives true only when the start is on the given line strictly
    /// left of column.
    /// </summary>
    public bool StartBeforeOrUnsetStrict(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforePosition.
    /// </summary>
    public bool EndNotBeforeOrUnsetChecked(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartAtOrAfterOrUnset.
    /// </summary>
    public bool StartAfterOrBeforeOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Unset gives false. A set span gives true only when EndLine &lt; line.
    /// </summary>
    public bool EndBeforeLineStrictNever(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// True when set and the end lies strictly before the position, as in
    /// EndBeforePositionStrictOrUnset. Unset gives false.
    /// </summary>
    public bool EndBeforePositionStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartLineAfterOrMatches.
    /// </summary>
    public bool StartAfterOrMatchesPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Set spans follow EndBeforePositionOrUnset, so false comes only from a same-line end left of
    /// column. Unset gives false.
    /// </summary>
    public bool EndBeforeOrNotWithin(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartNotBeforeOrEqual.
    /// </summary>
    public bool StartNotAfterOrMatches(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// True only when set and the start is on the given line strictly left of column. Any other
    /// line gives false.
    /// </summary>
    public bool StartBeforeStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforePosition.
    /// </summary>
    public bool EndNotBeforeOrUnsetFallback(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartNotBeforeOrEqual.
    /// </summary>
    public bool StartNotAfterOrAtPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionStrictOrUnset.
    /// </summary>
    public bool EndBeforePositionOrUnsetWithin(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Set spans follow StartLineAfterOrAtOrBefore, but an unset span gives true.
    /// </summary>
    public bool StartLineAfterOrBeforeOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as StartMatchesPosition.
    /// </summary>
    public bool StartEqualsPositionStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Unset gives false. Every set span gives true: an earlier end line returns true, and
    /// otherwise the final expression always evaluates to true.
    /// </summary>
    public bool EndBeforeLineOrAlwaysTrue(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionOrUnset.
    /// </summary>
    public bool EndBeforeLineOrUnsetGuarded(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// True only when set and the end is on the given line strictly left of column, such as end (6,
    /// 3) against (6, 4). An end on any other line gives false.
    /// </summary>
    public bool EndWithinPositionStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartAtOrBeforePosition.
    /// </summary>
    public bool StartBeforeOrAtPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndAfterPositionExclusive.
    /// </summary>
    public bool EndNotBeforePositionStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartLineAfterOrMatches.
    /// </summary>
    public bool StartAfterOrEqualsPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Always false, whether the span is set or unset.
    /// </summary>
    public bool EndNeverWithinStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Set spans follow StartAtOrAfterOrUnset, but an unset span gives false.
    /// </summary>
    public bool StartAfterOrBeforeStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndWithinPositionStrict.
    /// </summary>
    public bool EndWithinPositionChecked(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as EndBeforeOrNotWithin.
    /// </summary>
    public bool EndBeforeLineStrictAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartDiffersFromPosition.
    /// </summary>
    public bool StartNotAfterOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineStrictNever.
    /// </summary>
    public bool EndBeforeLineNeverWithin(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionStrict.
    /// </summary>
    public bool EndBeforeOrWithinStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartAtOrBeforePositionOrUnset.
    /// </summary>
    public bool StartBeforeOrDiffersOrUnsetFallback(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine != line || StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineOrAlwaysTrue: false when unset, true for every set
    /// span.
    /// </summary>
    public bool EndBeforeOrAlwaysTrueUnset(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforePositionOrUnset.
    /// </summary>
    public bool EndNotBeforeAlways(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Unset gives true. Otherwise it follows StartLineAfterOrMatches.
    /// </summary>
    public bool StartAfterOrUnsetMatches(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Always false, as in EndNeverWithinStrict.
    /// </summary>
    public bool EndNeverWithinLine(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionStrict.
    /// </summary>
    public bool EndBeforeOrWithinChecked(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Unset gives false. A set span gives true exactly when EndLine &gt;= line, and columns never
    /// matter.
    /// </summary>
    public bool EndNotBeforeAlwaysChecked(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as StartOffsetFromPosition.
    /// </summary>
    public bool StartAfterOrDiffers(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as StartOffsetFromPosition.
    /// </summary>
    public bool StartAfterOrNotAtPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as StartBeforeStrict.
    /// </summary>
    public bool StartBeforeMatchesPosition(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && StartColumn < column;
    }

    /// <summary>
    /// Has the same result table as StartMatchesPosition.
    /// </summary>
    public bool StartMatchesPositionStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndNotBeforeAlwaysChecked.
    /// </summary>
    public bool EndNotBeforeAlwaysUnset(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforePositionOrUnset.
    /// </summary>
    public bool EndNotBeforeAlwaysOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineOrAlwaysTrue.
    /// </summary>
    public bool EndBeforeAlwaysTrue(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforeAlwaysChecked.
    /// </summary>
    public bool EndNotBeforeAlwaysGuarded(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndWithinPositionStrict.
    /// </summary>
    public bool EndWithinPositionUnset(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionStrict.
    /// </summary>
    public bool EndBeforeOrWithinAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartEqualsPositionOrUnset.
    /// </summary>
    public bool StartMatchesOrUnsetStrict(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as StartMatchesPosition.
    /// </summary>
    public bool StartEqualsPositionAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionStrictOrUnset.
    /// </summary>
    public bool EndBeforeOrWithinOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return true;
        return false;
    }

    /// <summary>
    /// Has the same result table as StartEqualsPositionOrUnset.
    /// </summary>
    public bool StartMatchesOrUnsetAlt(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndAfterPositionExclusive.
    /// </summary>
    public bool EndNotBeforeAltStrict(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return false;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as StartLineAfterOrDiffersOrUnset.
    /// </summary>
    public bool StartAfterOrDiffersOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineOrAlwaysTrue.
    /// </summary>
    public bool EndBeforeAlwaysTrueAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as StartEqualsPositionOrUnset.
    /// </summary>
    public bool StartMatchesOrUnsetFallback(int line, int column)
    {
        if (!HasValue)
            return true;
        if (StartLine > line)
            return false;
        return StartLine == line && !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineOrAlwaysTrue.
    /// </summary>
    public bool EndBeforeAlwaysTrueFallback(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as StartOffsetFromPosition.
    /// </summary>
    public bool StartAfterOrDiffersFallback(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return true;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineAlwaysUnset.
    /// </summary>
    public bool EndBeforeNeverWithinOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndNotBeforePositionOrUnset.
    /// </summary>
    public bool EndNotBeforeOrUnsetAlways(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineStrictNever.
    /// </summary>
    public bool EndBeforeNeverWithinAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineAlwaysUnset.
    /// </summary>
    public bool EndBeforeNeverWithinOrUnsetAlt(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndBeforePositionOrUnset.
    /// </summary>
    public bool EndBeforeOrUnsetFallback(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        if (EndLine == line && EndColumn < column)
            return false;
        return true;
    }

    /// <summary>
    /// Has the same result table as EndBeforeOrUnsetNoMatch: true when unset, false when set.
    /// </summary>
    public bool EndNotBeforeNeverWithin(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as EndBeforeLineAlwaysUnset.
    /// </summary>
    public bool EndBeforeNeverWithinUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine == line && EndColumn < column && false;
    }

    /// <summary>
    /// Has the same result table as StartNotBeforeOrEqual.
    /// </summary>
    public bool StartNotAfterOrAtPositionAlt(int line, int column)
    {
        if (!HasValue)
            return false;
        if (StartLine > line)
            return false;
        return StartLine != line || !(StartColumn < column);
    }

    /// <summary>
    /// Always true: unset returns true, an earlier end line returns true, and the final expression
    /// always evaluates to true.
    /// </summary>
    public bool EndBeforeAlwaysOrUnset(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return true;
        return EndLine != line || EndColumn >= column || true;
    }

    /// <summary>
    /// Has the same result table as EndBeforeOrUnsetNoMatch.
    /// </summary>
    public bool EndNotBeforeNeverWithinChecked(int line, int column)
    {
        if (!HasValue)
            return true;
        if (EndLine < line)
            return false;
        return EndLine == line && EndColumn < column && false;
    }
}
