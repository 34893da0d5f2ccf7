using TalleRen;
using TalleRen.Rendering;
using C1.Document;

internal class BarCodeRenderContext : FieldBrickBase
{
	public BarCodeRenderContext(FieldBase field) : base(field) {}

	protected internal override FieldSplitPositionBase VFindSplitPositionContent(double position, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		// The requested position is accepted unchanged; rsp and splitContext are not consulted.
		return new FieldSplitPositionBase() { ContentSplitPosition = position };
	}

	protected internal override FieldBrickBase VSplitContent(FieldSplitPositionBase splitPos)
	{
		var res = new BarCodeRenderContext(this.Field) { RenderObject = this.RenderObject };
		// res.BarCode reads the RenderObject set in the initializer just above, so the fragment is
		// built over the shared bar code.
		res.RenderFragment = new RenderBarCodeFragment(res.BarCode);
		res.VUseContentOffset = true;
		// Both halves set the flag because each now shows only part of the same bar code.
		this.VUseContentOffset = true;
		return res;
	}

	protected internal override FieldSplitPositionBase HFindSplitPositionContent(double position, RequestedSplitPosition rsp, SplitContext splitContext)
	{
		return new FieldSplitPositionBase() { ContentSplitPosition = position };
	}

	protected internal override FieldBrickBase HSplitContent(FieldSplitPositionBase splitPos)
	{
		var res = new BarCodeRenderContext(this.Field) { RenderObject = this.RenderObject };
		res.RenderFragment = new RenderBarCodeFragment(res.BarCode);
		res.HUseContentOffset = true;
		this.HUseContentOffset = true;
		return res;
	}

	public override BrickBase CreateSame()
	{
		// Only Field is passed on; RenderObject and RenderFragment are not set here.
		return new BarCodeRenderContext(this.Field);
	}

	public RenderBarCode BarCode
	{
		get { return (RenderBarCode)RenderObject; }
		set { RenderObject = value; }
	}

	public RenderBarCodeFragment BarCodeFragment
	{
		get { return (RenderBarCodeFragment)RenderFragment; }
		set { RenderFragment = value; }
	}
}
