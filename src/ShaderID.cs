using UnityEngine;

/// <summary>
/// Shader property ids, looked up once through Shader.PropertyToID, and the shaders that the game
/// creates materials from at runtime, found once through Shader.Find.
/// </summary>
public static class ShaderID
{
	// Colours and fading
	public static readonly int Color = Shader.PropertyToID("_Color");
	public static readonly int MainColor = Shader.PropertyToID("_MainColor");
	public static readonly int PrimaryColor = Shader.PropertyToID("_PrimaryColor");
	public static readonly int SecondaryColor = Shader.PropertyToID("_SecondaryColor");
	public static readonly int Alpha = Shader.PropertyToID("_Alpha");
	public static readonly int Saturation = Shader.PropertyToID("_Saturation");
	public static readonly int DesaturateFromAlpha = Shader.PropertyToID("_DesaturateFromAlpha");

	// Distance-field text: the main and outline edges and the outline colour
	public static readonly int MainMin = Shader.PropertyToID("_MainMin");
	public static readonly int MainMax = Shader.PropertyToID("_MainMax");
	public static readonly int EdgeMin = Shader.PropertyToID("_EdgeMin");
	public static readonly int EdgeMax = Shader.PropertyToID("_EdgeMax");
	public static readonly int OutlineMin = Shader.PropertyToID("_OutlineMin");
	public static readonly int OutlineMax = Shader.PropertyToID("_OutlineMax");
	public static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");

	// Clipping of scroll areas: the area in the local space that Matrix maps to
	public static readonly int Matrix = Shader.PropertyToID("_Matrix");
	public static readonly int ClippingWidth = Shader.PropertyToID("_ClippingWidth");
	public static readonly int ClippingHeight = Shader.PropertyToID("_ClippingHeight");
	public static readonly int ClippingOffsetX = Shader.PropertyToID("_ClippingOffsetX");
	public static readonly int ClippingOffsetY = Shader.PropertyToID("_ClippingOffsetY");
	public static readonly int FadeModifier = Shader.PropertyToID("_FadeModifier");

	// Colour lookup of the environments
	public static readonly int LookupTex = Shader.PropertyToID("_LookupTex");
	public static readonly int PixelSizeX = Shader.PropertyToID("_PixelSizeX");

	// Shaders
	public static readonly Shader Diffuse = Shader.Find("Diffuse");
	public static readonly Shader Unlit = Shader.Find("Unlit/Transparent");
	public static readonly Shader Desaturate = Shader.Find("Custom/Desaturate");
	public static readonly Shader ClippingMatrixSprite = Shader.Find("Custom/ClippingMatrixSprite");
	public static readonly Shader ClippingMatrixText = Shader.Find("Custom/ClippingMatrixText");
}
