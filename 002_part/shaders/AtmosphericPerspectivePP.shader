// Plain placeholder: copies the image.
Shader "RealisticSky/AtmosphericPerspectivePP"
{
    Properties
    {
        _MainTex ("MainTex", 2D) = "white" {}
        _CameraWS ("CameraWS", Vector) = (0,0,0,0)
        _HorizontalStrength ("HorizontalStrength", Float) = 0
        _VerticalStrength ("VerticalStrength", Float) = 0
        _ZCutoff ("ZCutoff", Float) = 0
        _LightDir ("LightDir", Vector) = (0,0,1,0)
        _LightColor ("LightColor", Color) = (0,0,0,1)
        _InvWaveLength ("InvWaveLength", Vector) = (0,0,0,0)
        _OuterRadius ("OuterRadius", Float) = 0
        _InnerRadius ("InnerRadius", Float) = 0
        _SeaLevel ("SeaLevel", Float) = 0
        _AvgDHeight ("AvgDHeight", Float) = 0
        _Foggyness ("Foggyness", Float) = 0
        _KrELight ("KrELight", Float) = 0
        _KmELight ("KmELight", Float) = 0
        _Kr4PI ("Kr4PI", Float) = 0
        _Km4PI ("Km4PI", Float) = 0
    }
    SubShader
    {
        Pass
        {
            Name "PLAIN"
            Cull Off ZWrite Off ZTest Always
            CGPROGRAM
            #pragma vertex vert_img
            #pragma fragment frag
            #include "UnityCG.cginc"
            sampler2D _MainTex;
            float4x4 _FrustumCornersWS;
            fixed4 frag(v2f_img i) : SV_Target { return tex2D(_MainTex, i.uv); }
            ENDCG
        }
    }
}
