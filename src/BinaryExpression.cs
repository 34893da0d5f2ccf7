/*
 * Evaluates a two-operand script operator: both operand subtrees are computed, left first, and the
 * result is chosen by the operator token's id. AND and OR work bitwise on integers. Comparisons
 * give -1 for true and 0 for false through CheckCompare. + either adds or joins text, depending on
 * a report option and on whether both sides convert to numbers. All text joining goes through
 * ConcatToString, and PrepareForSecondPass rebinds the whole subtree to a new engine before later
 * evaluation.
 */
using System;
using TalleRen;
using TalleRen.ScriptEngine;

/// <summary>
/// Represents a binary operator.
/// </summary>
internal class BinaryExpression : Expression
{
    internal Expression left;
    internal Expression right;

    /// <summary>
    /// Instantiate a binary operator.
    /// </summary>
    /// <param name="node">Script object that owns this expression.</param>
    /// <param name="tk">Token for this operator.</param>
    /// <param name="left">Operand at left.</param>
    /// <param name="right">Operand at right.</param>
    internal BinaryExpression(ScriptEngine node, Token tk, Expression left, Expression right) :
        base(node, tk)
    {
        this.left = left;
        this.right = right;
    }

    /// <summary>
    /// Text form of one operand for joining. Null and DBNull become an empty string, a DateTime is
    /// formatted with the "Short Date" format in this expression's culture, and any other value
    /// goes through the engine's ValueToString.
    /// </summary>
    private string ConcatToString(object o)
    {
        if (o == null || object.ReferenceEquals(o, DBNull.Value))
            return string.Empty;

        if (o is DateTime)
            return C1.Document.Utils.FormatValueTalleRen("Short Date", this.Culture, o);

        return m_Script.ValueToString(o);
    }

    /// <summary>
    /// Turns a comparison sign n into the script boolean for operator t: -1 when the relation
    /// holds, 0 otherwise. For example, GE with n = 0 gives -1 and LT with n = 0 gives 0. Tokens
    /// that are not comparisons throw.
    /// </summary>
    private int CheckCompare(TKID t, int n)
    {
        switch (t)
        {
            case TKID.GT:
                return n > 0 ? (-1) : 0;
            case TKID.LT:
                return n < 0 ? (-1) : 0;
            case TKID.GE:
                return n >= 0 ? (-1) : 0;
            case TKID.LE:

                return n <= 0 ? (-1) : 0;
            case TKID.EQ:
                return n == 0 ? (-1) : 0;
            case TKID.NE:
                return n != 0 ? (-1) : 0;
        }
        throw new Exception(TalleRen.Strings.ScriptEngineExceptionBadToken);
    }

    /// <summary>
    /// Prepares this expression for the second evaluation pass.
    /// </summary>
    /// <param name="firstPassData">Data allocated in the first pass.</param>
    /// <param name="secondPassEngine">The engine associated with the second pass.</param>
    public override void PrepareForSecondPass(object firstPassData, ScriptEngine secondPassEngine)
    {
        left.PrepareForSecondPass(firstPassData, secondPassEngine);
        right.PrepareForSecondPass(firstPassData, secondPassEngine);
        base.PrepareForSecondPass(firstPassData, secondPassEngine);
    }

    /// <summary>
    /// Evaluates the node.
    /// </summary>
    /// <returns>Result object.</returns>
    public override object Evaluate()
    {
        // Both operands are evaluated before dispatch, so AND and OR never short-circuit.
        object left = this.left.Evaluate();
        object right = this.right.Evaluate();

        TKID t = this.m_Token.TokenID;
        switch (t)
        {
            case TKID.AND:
                // Bitwise on the integer forms, so with -1/0 booleans -1 & 0 gives 0 and -1 | 0
                // gives -1.
                return m_Script.ToInt(left) & m_Script.ToInt(right);
            case TKID.OR:
                return m_Script.ToInt(left) | m_Script.ToInt(right);
            case TKID.GT:
            case TKID.LT:
            case TKID.GE:
            case TKID.LE:
            case TKID.EQ:
            case TKID.NE:
                double d1,
                    d2;
                // Compares as numbers when both sides convert to double: 3 < 5 gives Math.Sign(-2)
                // = -1 and then -1 (true). Otherwise the engine's general Compare supplies the
                // sign.
                if (m_Script.TryToDbl(left, false, out d1) && m_Script.TryToDbl(right, false, out d2))
                    return CheckCompare(this.m_Token.TokenID, Math.Sign(d1 - d2));
                else
                    return CheckCompare(this.m_Token.TokenID, m_Script.Compare(left, right));


            case TKID.ADD:
                // The option is read only when the engine's context is a report context. With it
                // set, any string operand forces joining, and every other pair is added after
                // ToDbl.
                var c = m_Script.Context as ReportScriptContextBase;
                if (c != null && c.Report.BehaviorOptions.AddOperatorAsInTalleRen)
                {
                    if (left is String || right is String)
                    {
                        if (left == null)
                            left = "";
                        if (right == null)
                            right = "";
                        return ConcatToString(left) + ConcatToString(right);
                    }
                    else
                    {
                        return m_Script.ToDbl(left) + m_Script.ToDbl(right);
                    }
                }
                
                // Default rule: add when both sides convert to numbers, otherwise join their text,
                // so 2 + 3 gives 5.0.
                if (m_Script.TryToDbl(left, false, out d1) && m_Script.TryToDbl(right, false, out d2))
                    return d1 + d2;
                else
                    return ConcatToString(left) + ConcatToString(right);

            case TKID.SUBTRACT:
                return m_Script.ToDbl(left) - m_Script.ToDbl(right);
            case TKID.CONCAT:
                return ConcatToString(left) + ConcatToString(right);
            case TKID.MUL:
                return m_Script.ToDbl(left) * m_Script.ToDbl(right);
            case TKID.DIV:
                return m_Script.ToDbl(left) / m_Script.ToDbl(right);
            case TKID.DIVINT:
                // Divides as doubles, then the int cast truncates toward zero: 7 / 2 = 3.5 gives
                // 3, and -7 / 2 gives -3.
                return (double)(int)(m_Script.ToDbl(left) / m_Script.ToDbl(right));
            case TKID.MOD:
                return (double)(int)(m_Script.ToDbl(left) % m_Script.ToDbl(right));
            case TKID.POW:
                return Math.Pow(m_Script.ToDbl(left), m_Script.ToDbl(right));
        }
        throw new ArgumentException(TalleRen.Strings.ScriptEngineExceptionBadExpression);
    }

    /// <summary>
    /// Gets a string that represents this node.
    /// </summary>
    public override string ToString()
    {
        return "(" + left.ToString() + m_Token.Value.ToString() + right.ToString() + ")";
    }


}
