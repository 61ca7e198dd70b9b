#!/usr/bin/env bash
# Makes the blank placeholder pictures: plain, opaque, one colour each, of the size the code
# implies. Needs ImageMagick's convert. Run from the repository root.
set -e
pic() { # path size
  mkdir -p "$(dirname "$1")"
  local colour
  colour="#$(printf '%s' "$1" | md5sum | cut -c1-6)"
  convert -size "$2" "xc:$colour" -alpha off "$1"
}
T=002_DoodleDash/Content/Textures
for f in white gray; do pic $T/$f.png 4x4; done
pic $T/splash_background.jpg 800x480
pic $T/icon74.png 74x74
for f in tiao4 tiao4_1 tiao4_2; do pic $T/$f.png 600x70; done
for f in pao pao1 pao2; do pic $T/$f.png 350x70; done
for f in gun2 gun_1 gun_2; do pic $T/$f.png 500x70; done
pic $T/bg_Game_elements.png 800x480
pic $T/bg_hill.png 800x240
pic $T/cloud.png 800x120
for f in dimian2 dimian3 dimian8 dimian9; do pic $T/$f.png 400x74; done
for f in dimian1 dimian4; do pic $T/$f.png 400x101; done
for f in dimian5 dimian6; do pic $T/$f.png 400x87; done
for f in zhangai zhangai1 zhangai2 zhangai3; do pic $T/$f.png 40x50; done
pic $T/xin1.png 40x40
pic $T/xin.png 30x30
pic $T/taptojump.png 300x60
pic $T/holdtojump.png 300x60
pic $T/bg_pause.png 800x480
for f in btn_laba btn_laba_on; do pic $T/$f.png 90x90; done
for f in btn_play btn_play_on btn_manu btn_manu_on btn_again btn_again_on; do pic $T/$f.png 120x80; done
for f in btn_pause btn_pause_on; do pic $T/$f.png 70x70; done
for f in btn_play_1 btn_help_1 btn_high_1; do pic $T/$f.png 200x70; done
for f in btn_help btn_help_on btn_high1 btn_high_on; do pic $T/$f.png 100x70; done
pic $T/bg_home_page.jpg 800x480
for f in btn_ae btn_ae1 btn_ae_on btn_rate btn_rate_on; do pic $T/$f.png 75x75; done
pic $T/figure.png 250x32
pic $T/figure1.png 270x36
pic $T/zhuangsi_1.png 450x60
pic $T/zhuangsi_2.png 560x70
pic $T/zhuangsi_3.png 150x70
pic "$T/bg_game over.jpg" 800x480
for f in btn_submit btn_submit_on; do pic $T/$f.png 90x50; done
pic $T/newrecord.png 120x60
pic $T/quit_solitaire.png 346x200
pic $T/QuitScreen/bg_quith.png 800x480
for f in button_cancel button_cancel_on button_exit button_exit_on button_try button_try_on; do pic $T/QuitScreen/$f.png 150x70; done
pic $T/RateScreen/bg_rating.png 800x480
for f in btn_y btn_y_on btn_x btn_x_on; do pic $T/RateScreen/$f.png 150x70; done
pic $T/bg_help.jpg 800x480
pic $T/help1.png 800x480
pic $T/help2.png 800x480

R=001_MelraRelWP7GameFramework/Resources
for f in bg_blue bg_black_1; do pic $R/$f.png 480x800; done
for f in bg_25 bg_my bg_white bg_white_1 bg_white_1bian bg_white_bian bg_zhe1 bg_zhe2 bg_zhe5; do pic $R/$f.png 480x44; done
for f in bg_noone bg_sorry bg_tanchuang bg_changename bg_profile_middle Tips_Bg_Fail Tips_Bg_Choose Tips_Modified Tips_Bg_Succefull Tips_Bg_AlreadyUsed Tips_Bg_NotAllowed; do pic $R/$f.png 416x300; done
pic $R/Icon_Loading.png 68x68
pic $R/loading.png 612x68
pic $R/bg_clasis_1.png 480x80
for f in btn_clear btn_clear_on btn_profile btn_profile_on btn_local btn_local_on btn_24h btn_24h_on btn_history btn_history_on btn_clasis_1 btn_clasis_2 btn_clasis_3; do pic $R/$f.png 120x60; done
for f in btn_get btn_get_on btn_get1 btn_get1_on btn_next btn_next_on btn_next1 btn_next1_on; do pic $R/$f.png 60x60; done
for f in btn_ok btn_ok_on btn_cancel btn_cancel_on btn_ok_pro btn_ok_on_pro btn_ok_profile btn_ok_on_profile btn_no btn_no_on btn_save btn_save_on btn_choose_photo btn_choose_camera; do pic $R/$f.png 150x60; done
for f in btn_camra_pro btn_camra_on_pro; do pic $R/$f.png 60x60; done
for f in trophy1 trophy2 trophy3; do pic $R/$f.png 30x30; done
pic $R/bg_touxiang.png 50x50
pic $R/bg_pic.png 150x150
pic $R/icon.png 62x62
