Shader "Lorneren/ShopWipeShader" { }
