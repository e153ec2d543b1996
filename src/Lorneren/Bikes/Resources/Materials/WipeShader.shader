Shader "Lorneren/WipeShader" { }
