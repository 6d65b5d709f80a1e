// Plain placeholder: writes depth only.
Shader "RealisticSky/ZReset"
{
    SubShader
    {
        Pass
        {
            Cull Off ZWrite On ZTest Always ColorMask 0
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            fixed4 frag(v2f_img i) : SV_Target { return 0; }
            ENDCG
        }
    }
}
