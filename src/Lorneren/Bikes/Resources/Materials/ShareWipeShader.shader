Shader "Lorneren/ShareWipeShader" { }
