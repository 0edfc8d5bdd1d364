// Pixel shader of BrightContrastEffect. Compile on Windows with:
//   fxc /T ps_2_0 /E main /Fo BrightContrast.ps BrightContrast.fx
sampler2D input : register(s0);
float brightness : register(c0);   // added to each channel
float contrast : register(c1);     // scale around mid grey, 1 = unchanged
float hue : register(c2);          // rotation in radians
float saturation : register(c3);   // 1 = unchanged, 0 = grey
float chroma : register(c4);       // chroma key: green-dominant pixels fade out by this much
float sharpness : register(c5);    // unsharp amount, offset in texture units
float transparency : register(c6); // 0 = opaque, 1 = invisible

float4 main(float2 uv : TEXCOORD) : COLOR
{
    float4 c = tex2D(input, uv);
    float4 blur = (tex2D(input, uv + float2(sharpness, 0)) + tex2D(input, uv - float2(sharpness, 0))
                 + tex2D(input, uv + float2(0, sharpness)) + tex2D(input, uv - float2(0, sharpness))) / 4;
    c.rgb += (c.rgb - blur.rgb) * (sharpness > 0 ? 1 : 0);
    c.rgb = (c.rgb - 0.5 * c.a) * contrast + 0.5 * c.a + brightness * c.a;
    float y = dot(c.rgb, float3(0.299, 0.587, 0.114));
    float i = dot(c.rgb, float3(0.596, -0.274, -0.322));
    float q = dot(c.rgb, float3(0.211, -0.523, 0.312));
    float ch = cos(hue), sh = sin(hue);
    float i2 = (i * ch - q * sh) * saturation;
    float q2 = (i * sh + q * ch) * saturation;
    c.rgb = float3(y + 0.956 * i2 + 0.621 * q2, y - 0.272 * i2 - 0.647 * q2, y - 1.106 * i2 + 1.703 * q2);
    float key = saturate((c.g - max(c.r, c.b)) * chroma);
    return c * (1 - key) * (1 - transparency);
}
